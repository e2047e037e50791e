/*
 * Test helper: makes a fresh temporary folder the current directory, so the files the scripts write
 * (Application.streamingAssetsPath, Assets/ logs, BPNetwork saves) land inside it, and restores the
 * previous directory and removes the folder on Dispose.
 */
using System;
using System.IO;

namespace Tests
{
    internal sealed class TempCwd : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

        public TempCwd()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(folder, true);
        }
    }
}
