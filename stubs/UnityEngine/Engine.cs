// Stand-in for the Unity engine (not Unity): the host's entry. It keeps the live objects, the
// registered scenes, prefabs and sprite sheets, and runs one frame at a time as Unity's player
// loop does: scene loads, Start, Update, Invoke, coroutines.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Where the lines a player would see or hear go: log lines, opened links, sounds, quitting.
        /// </summary>
        public static Action<string> Output = Console.WriteLine;
        public static string PrefsFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AceGame.PlayerPrefs.txt");
        public static bool QuitRequested;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Sprite[]> Sheets = new Dictionary<string, Sprite[]>();
        internal static readonly List<GameObject> World = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> Invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<AsyncOperation> Loads = new List<AsyncOperation>();
        internal static string ActiveScene = "";
        internal static int FrameCount;
        internal static bool Building, Templating;

        public static void Prefab(string path, Func<GameObject> build)
        {
            Templating = true;
            try { Prefabs[path] = build(); }
            finally { Templating = false; }
        }

        public static void Sheet(string path, IEnumerable<string> spriteNames)
        {
            Sheets[path] = spriteNames.Select(n => new Sprite { name = n }).ToArray();
        }

        /// <summary>
        /// One frame: pending scene loads, Start of new scripts, Update, due Invokes, then the
        /// coroutines that are due, those waiting for the end of the frame last.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            Time.time += Time.deltaTime;

            foreach (var load in Loads.ToList())
                load.Advance();

            var behaviours = Behaviours().ToList();
            foreach (var b in behaviours.Where(b => b.On && !b.Started))
            {
                b.Started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.On && b.Started))
                Call(b, "Update");

            foreach (var invoke in Invokes.Where(i => i.at <= Time.time).ToList())
            {
                Invokes.Remove(invoke);
                if (invoke.owner != null)
                    Call(invoke.owner, invoke.method);
            }

            foreach (var c in Coroutines.Where(c => !c.EndOfFrame).ToList())
                if (c.Due)
                    c.Step();
            foreach (var c in Coroutines.Where(c => c.EndOfFrame).ToList())
                if (c.Due)
                    c.Step();
            Coroutines.RemoveAll(c => c.Done);
        }

        /// <summary>
        /// Ends the running game: OnApplicationQuit on every script, then every object is destroyed
        /// and the engine starts afresh, with no scene loaded.
        /// </summary>
        public static void Reset()
        {
            foreach (var b in Behaviours().ToList())
                Call(b, "OnApplicationQuit");
            foreach (var root in World.Where(g => g.transform.parent == null).ToList())
                Object.Destroy(root);
            World.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Loads.Clear();
            ActiveScene = "";
            QuitRequested = false;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return World.ToList().SelectMany(g => g.Components.OfType<MonoBehaviour>());
        }

        internal static void Print(string line)
        {
            Output(line);
        }

        /// <summary>
        /// Loads a scene as Unity does: every object not kept by DontDestroyOnLoad goes, the scene's
        /// builder makes all of its objects, and only then do their Awake and OnEnable run.
        /// </summary>
        internal static void LoadNow(string sceneName)
        {
            if (!Scenes.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (var root in World.Where(g => g.transform.parent == null && !g.Persistent).ToList())
                Object.Destroy(root);
            ActiveScene = sceneName;
            var first = World.Count;
            Building = true;
            try { build(); }
            finally { Building = false; }
            foreach (var root in World.Skip(first).Where(g => g.transform.parent == null).ToList())
                if (root.activeSelf)
                    Activate(root);
        }

        internal static void Activate(GameObject gameObject)
        {
            foreach (var b in gameObject.Components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.Awoken)
                {
                    b.Awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && !b.On && !b.Destroyed && gameObject.activeInHierarchy)
                {
                    b.On = true;
                    Call(b, "OnEnable");
                }
            }
            foreach (var child in gameObject.transform.Children.ToList())
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject gameObject)
        {
            foreach (var b in gameObject.Components.OfType<MonoBehaviour>().ToList())
                b.TurnOff();
            foreach (var child in gameObject.transform.Children.ToList())
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found))
                return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
            return methods[(type, name)] = found;
        }

        /// <summary>
        /// Calls a script's message by name, as Unity does; an exception is printed and the frame
        /// goes on.
        /// </summary>
        internal static bool Call(Component target, string name, object argument = null)
        {
            var method = Method(target.GetType(), name);
            if (method == null)
                return false;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
