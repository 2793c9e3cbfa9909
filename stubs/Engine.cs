// Stand-in for the Unity engine's player loop (no registry serves Unity): the host steps it one
// frame at a time. Also time, input, the application and the log, as the game and its start call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static double time;
        public static bool hasQuit;

        // One frame of 0.02 s: FixedUpdate, the physics step, Update, the coroutines that are due,
        // then the frame's Destroy calls.
        public static void Step()
        {
            frame++;
            time += Time.deltaTime;
            Send("FixedUpdate");
            Physics.Simulate();
            Send("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (coroutines.Contains(c) && c.frame < frame && time >= c.wakeAt - 1e-6)
                {
                    if (!c.owner.gameObject.activeInHierarchy || !c.MoveNext())
                        coroutines.Remove(c);
                }
            foreach (Object o in destroyQueue.ToList())
                Kill(o);
            destroyQueue.Clear();
            Input.mouseButtonDown = false;
        }

        // Start comes before a behaviour's first FixedUpdate or Update.
        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
                if (b.live)
                    b.Send(message);
            }
        }

        internal static List<MonoBehaviour> Behaviours() =>
            objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();

        static void Kill(Object o)
        {
            GameObject go = (o as GameObject) ?? (o as Component)?.gameObject;
            if (go == null)
            {
                o.destroyed = true;
                return;
            }
            go.SetActive(false);
            foreach (Transform t in go.transform.Tree())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
                objects.Remove(t.gameObject);
            }
            go.transform.Attach(null);
        }

        // Destroys every object at once, so that a host can build another scene in the same process.
        public static void Unload()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
                Kill(go);
            coroutines.Clear();
            destroyQueue.Clear();
            Input.held.Clear();
            hasQuit = false;
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        public static int targetFrameRate;

        // The folder the program runs in.
        public static string persistentDataPath => Directory.GetCurrentDirectory();

        // Sends OnApplicationQuit to the live behaviours; the host then stops stepping.
        public static void Quit()
        {
            foreach (MonoBehaviour b in Engine.Behaviours())
                b.Send("OnApplicationQuit");
            Engine.hasQuit = true;
        }
    }

    public enum KeyCode { UpArrow, DownArrow }

    // The host sets what is pressed for the frames it steps; a mouse press lasts one frame.
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool mouseButtonDown;
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    // Draws nothing: the stand-in has no editor view.
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
