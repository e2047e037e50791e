/*
 * Test helper: makes a fresh temporary folder the current directory, holding a copy of the
 * project's shipped Assets/ (the trained network, the NEAT brain, the analytics folder), so the
 * files the scripts read and write (Application.streamingAssetsPath, Assets/ logs, BPNetwork saves)
 * live inside it; Dispose restores the previous directory and removes the folder. Test classes
 * that run scenes derive from it.
 */
using System;
using System.IO;

namespace Tests
{
    public class TempCwd : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

        public TempCwd()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            Directory.CreateDirectory(Path.Combine(folder, "Assets/BPAnalytics"));
            Directory.CreateDirectory(Path.Combine(folder, "Assets/StreamingAssets"));
            foreach (string file in Directory.GetFiles(Path.Combine(root, "Assets/StreamingAssets")))
                File.Copy(file, Path.Combine(folder, "Assets/StreamingAssets", Path.GetFileName(file)));
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(folder, true);
        }
    }
}
