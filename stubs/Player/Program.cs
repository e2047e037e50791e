/*
 * Stands in for Unity's player (not Unity itself): sets up the project, loads the scene named on
 * the command line, runs its frame loop on scripted input and prints the log.
 *
 *   Player.exe <scene> [frames] [--seed=N] [event ...]
 *
 * Each event is <frames>:<action>, where <frames> is one frame (60), a range held over those frames
 * (100-160) or "end" (after the last frame and OnApplicationQuit). Actions:
 *   Tab, Space, Mouse0, LeftShift, ...   a key held on those frames (a KeyCode name)
 *   Horizontal=1, "Mouse X=-0.5"         an input axis set on those frames
 *   mouse=960,540                        the mouse position in pixels from the bottom left
 *   click=Name                           a UI click on the named object
 *   inspect=Name[,Name...]               print what the inspector shows of the named objects
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private class ScriptEvent
        {
            public int from, to;
            public bool atEnd;
            public string action;
            /// <summary> The key held, when the action names one. </summary>
            public KeyCode? key;
        }

        public static int Main(string[] args)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            List<string> rest = new List<string>();
            int seed = 1;
            foreach (string arg in args)
            {
                if (arg.StartsWith("--seed=")) seed = int.Parse(arg.Substring(7));
                else rest.Add(arg);
            }
            if (rest.Count == 0)
            {
                Console.Error.WriteLine("usage: Player.exe <scene> [frames] [--seed=N] [event ...]");
                Console.Error.WriteLine("scenes: " + string.Join(", ", Project.SceneNames));
                return 2;
            }
            int frames;
            int first = 1;
            if (rest.Count > 1 && int.TryParse(rest[1], out frames)) first = 2;
            else frames = 600;

            Project.Setup(seed);
            Engine.LoadScene(rest[0]);
            List<string> events = rest.GetRange(first, rest.Count - first);
            Play(frames, events);
            Engine.Quit();
            foreach (string text in events)
            {
                ScriptEvent e = Parse(text);
                if (e.atEnd && e.action.StartsWith("inspect=")) Inspector.Print(e.action.Substring(8).Split(','));
            }
            return 0;
        }

        private static ScriptEvent Parse(string text)
        {
            int colon = text.IndexOf(':');
            if (colon < 0) throw new ArgumentException("An event is <frames>:<action>: " + text);
            ScriptEvent e = new ScriptEvent { action = text.Substring(colon + 1) };
            KeyCode key;
            if (!e.action.Contains("=") && Enum.TryParse(e.action, out key)) e.key = key;
            string when = text.Substring(0, colon);
            if (when == "end") e.atEnd = true;
            else
            {
                string[] range = when.Split('-');
                e.from = int.Parse(range[0]);
                e.to = range.Length > 1 ? int.Parse(range[1]) : e.from;
            }
            return e;
        }

        /// <summary>
        /// Runs the loaded scene for a number of frames on scripted events, whose frame numbers are
        /// Time.frameCount's ("end" events are left to the caller).
        /// </summary>
        public static void Play(int frames, IList<string> events)
        {
            List<ScriptEvent> script = new List<ScriptEvent>();
            foreach (string text in events) script.Add(Parse(text));
            HashSet<KeyCode> keys = new HashSet<KeyCode>();
            foreach (ScriptEvent e in script)
                if (e.key != null) keys.Add(e.key.Value);

            int last = Time.frameCount + frames;
            for (int frame = Time.frameCount + 1; frame <= last; frame++)
            {
                foreach (KeyCode key in keys) Input.SetKey(key, false);
                foreach (string axis in Project.Axes) Input.SetAxis(axis, 0f);
                foreach (ScriptEvent e in script)
                {
                    if (e.atEnd || frame < e.from || frame > e.to) continue;
                    if (e.key != null) Input.SetKey(e.key.Value, true);
                    else if (e.action.StartsWith("mouse="))
                    {
                        string[] xy = e.action.Substring(6).Split(',');
                        Input.SetMousePosition(new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0f));
                    }
                    else if (e.action.Contains("=") && !e.action.StartsWith("click=") && !e.action.StartsWith("inspect="))
                    {
                        int eq = e.action.IndexOf('=');
                        Input.SetAxis(e.action.Substring(0, eq), float.Parse(e.action.Substring(eq + 1)));
                    }
                }
                Engine.Frame();
                foreach (ScriptEvent e in script)
                {
                    if (e.atEnd || frame != e.from) continue;
                    if (e.action.StartsWith("click=")) Click(e.action.Substring(6));
                }
                foreach (ScriptEvent e in script)
                    if (!e.atEnd && frame == e.from && e.action.StartsWith("inspect="))
                        Inspector.Print(e.action.Substring(8).Split(','));
            }
        }

        /// <summary> A UI click: what the EventSystem would deliver to the named object. </summary>
        public static void Click(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                Engine.Write("click: no active object named " + name);
                return;
            }
            Engine.Write("click " + name);
            foreach (Component c in target.GetComponents<Component>())
            {
                if (c is UnityEngine.EventSystems.IPointerClickHandler)
                    ((UnityEngine.EventSystems.IPointerClickHandler)c).OnPointerClick(
                        new UnityEngine.EventSystems.PointerEventData(UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>()));
                if (c is UIClick) ((UIClick)c).Invoke();
            }
        }
    }
}
