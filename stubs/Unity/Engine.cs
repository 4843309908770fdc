// Stand-in for the Unity engine (UnityEngine), not the engine: the frame loop, coroutines, scenes,
// input, time, random numbers, the log, the camera and the renderers' state, written from what the
// game's scripts and its example host call. Engine is the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Netcode;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "", pendingScene;
        internal static int frame;

        public static IReadOnlyList<GameObject> Roots => roots;

        public static void Reset()
        {
            roots.Clear();
            components.Clear();
            doomed.Clear();
            routines.Clear();
            scenes.Clear();
            activeScene = "";
            pendingScene = null;
            frame = 0;
            Random.generator = new System.Random(1);
            Input.Reset();
            Physics2D.touching.Clear();
            NetworkManager.Singleton = null;
        }

        public static void AddScene(string name, Action build) => scenes[name] = build;

        // takes an object the host built out of the scene: a prefab, seen only once instantiated
        public static GameObject Prefab(GameObject go)
        {
            roots.Remove(go);
            return go;
        }

        // Single mode: every object not kept by DontDestroyOnLoad goes, then the scene is built.
        public static void Load(string name)
        {
            foreach (var root in roots.Where(r => !r.kept).ToList()) Kill(root);
            activeScene = name;
            Console.WriteLine($"scene {name} loaded");
            int first = components.Count;
            scenes[name]();
            Wake();
            if (NetworkManager.Singleton?.running != true) return;
            foreach (var behaviour in components.Skip(first).OfType<NetworkBehaviour>().Where(Live).ToList())
            {
                behaviour.OnNetworkSpawn();
            }
        }

        public static void Frame()
        {
            frame++;
            StartPass();
            // Only Update runs each frame here; Unity also sends LateUpdate and FixedUpdate, which
            // this stub never calls.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.started && Live(behaviour)) Call(behaviour, "Update");
            }
            Physics2D.TriggerPass();
            Resume(false);
            StartPass();
            Resume(true);
            var dying = doomed.ToList();
            doomed.Clear();
            dying.ForEach(Kill);
            components.RemoveAll(c => c.destroyed);
            Input.EndFrame();
            if (pendingScene == null) return;
            var scene = pendingScene;
            pendingScene = null;
            Load(scene);
        }

        internal static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.InScene;

        internal static IEnumerable<GameObject> Active() => roots.ToList().SelectMany(Tree);

        static IEnumerable<GameObject> Tree(GameObject g) =>
            g.destroyed || !g.activeSelf ? Enumerable.Empty<GameObject>()
            : new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void Wake()
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is MonoBehaviour b && !b.awoken && Live(b))
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        static void StartPass()
        {
            Wake();
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is MonoBehaviour b && b.awoken && !b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        // runs a script's message, as the engine does: an exception is printed and the frame goes on
        internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"Exception in {behaviour.GetType().Name}.{message}: {e.InnerException}");
            }
        }

        /// <summary>
        /// Destroying here calls no OnDisable or OnDestroy, which Unity does call.
        /// </summary>
        internal static void Kill(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var g = (GameObject)o;
            foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
            g.components.ForEach(c => c.destroyed = true);
            g.destroyed = true;
            if (g.transform.parent is null) roots.Remove(g);
            else g.transform.parent.children.Remove(g.transform);
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
            public bool endOfFrame;
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, routine = routine };
            routines.Add(r);
            Step(r);
        }

        static void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine($"Exception in coroutine of {r.owner.GetType().Name}: {e}");
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.endOfFrame = r.routine.Current is WaitForEndOfFrame;
            // Waits are counted in 1/60 s frames, at least one: WaitForSeconds(0.5) resumes 30
            // frames later.
            r.frame = frame + (r.routine.Current is WaitForSeconds wait ? Math.Max(1, (int)Math.Ceiling(wait.seconds * 60 - 1e-3)) : r.endOfFrame ? 0 : 1);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.Where(r => r.endOfFrame == endOfFrame && r.frame <= frame).ToList())
            {
                if (!routines.Contains(r)) continue;
                // A coroutine stops only when its owner is destroyed; Unity also stops it when the
                // owner's object is deactivated.
                if (r.owner.destroyed) routines.Remove(r);
                else Step(r);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    // one frame is a fixed 1/60 s
    public static class Time
    {
        /// <summary>
        /// Fixed here, unlike Unity, where deltaTime is the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    // seeded, so that the same input gives the same run
    public static class Random
    {
        /// <summary>
        /// Always seeded with 1 (Reset does the same), unlike Unity, whose generator starts from a
        /// different seed each run.
        /// </summary>
        internal static System.Random generator = new System.Random(1);
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration) { }
    }

    public enum KeyCode { Space, Escape, R, W, A, S, D }

    // the state that the host sets before a frame; what went down or up since the last frame is kept for one frame
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static Vector3 lastMouse;
        public static Vector3 mousePosition;
        public static float scroll;

        internal static void Reset()
        {
            keys.Clear();
            buttons = new bool[3];
            mousePosition = Vector3.zero;
            EndFrame();
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown = new bool[3];
            buttonsUp = new bool[3];
            lastMouse = mousePosition;
            scroll = 0;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) keys.Remove(key);
            else if (keys.Add(key)) keysDown.Add(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (buttons[button] != down) (down ? buttonsDown : buttonsUp)[button] = true;
            buttons[button] = down;
        }

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];

        /// <summary>
        /// An unknown axis gives 0 here, where Unity throws; Mouse X and Y are raw pixel
        /// differences, not scaled by an axis sensitivity.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Mouse ScrollWheel" => scroll,
            "Mouse X" => mousePosition.x - lastMouse.x,
            "Mouse Y" => mousePosition.y - lastMouse.y,
            _ => 0,
        };
    }

    // orthographic, on a fixed screen of 1920 x 1080 pixels
    public class Camera : Component
    {
        public const int screenWidth = 1920, screenHeight = 1080;
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var c = transform.position;
            float unit = 2 * orthographicSize / screenHeight;
            return new Vector3(c.x + (screen.x - screenWidth / 2) * unit, c.y + (screen.y - screenHeight / 2) * unit, c.z + screen.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    // keeps the values that the scripts set, to be read
    public class Animator : Component
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.GetValueOrDefault(name);
    }
}
