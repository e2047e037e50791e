/*
 * Test helper: starts the player program's project afresh, loads a scene as the program does and
 * keeps the log, so tests drive the scenes the way the start command does.
 */
using System.IO;
using System;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SceneRunner
    {
        private readonly StringWriter log = new StringWriter();

        public SceneRunner(string scene)
        {
            Start();
            Engine.LoadScene(scene);
        }

        /// <summary> A scene of the test's own, built with the program's prefabs and settings. </summary>
        public SceneRunner(Action build)
        {
            Start();
            Engine.RegisterScene("test", build);
            Engine.LoadScene("test");
        }

        private void Start()
        {
            // A fresh player process starts outside group training.
            pritatia.NEAT.Global.GroupTraining = false;
            Engine.output = log;
            Project.Setup(1);
        }

        /// <summary> Runs frames on scripted events, in the start command's form (frame numbers are Time.frameCount's). </summary>
        public SceneRunner Play(int frames, params string[] events)
        {
            Program.Play(frames, events);
            return this;
        }

        public string Log { get { return log.ToString(); } }

        public static T Find<T>(string name) where T : Component
        {
            return Project.FindAny(name).GetComponent<T>();
        }
    }
}
