// Stand-in for the Unity engine's player loop, scene loading, Resources, Application, Input, Time, Debug and Random: the host (the example program or a test) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive.Concurrency;

namespace UnityEngine
{
    /// <summary>The engine's own loop: the host registers scene and prefab builders and runs the frames.</summary>
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<Component> pendingAwake;
        internal static bool buildingAsset;
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        internal static string pendingScene;

        /// <summary>Timers of UniRx run here, on the main thread, advanced by each frame's time.</summary>
        public static HistoricalScheduler MainThreadScheduler { get; private set; } = new HistoricalScheduler();
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed && !o.asset).ToList(); } }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
        public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabs[path] = builder; Resources.cache.Remove(path); }

        /// <summary>Holds a key down during the next frame.</summary>
        public static void HoldKey(KeyCode key) { nextKeys.Add(key); }

        /// <summary>Forgets every object, timer, scene and prefab (tests start from here).</summary>
        public static void Reset()
        {
            foreach (var o in objects) { o.destroyed = true; foreach (var c in o.components) c.destroyed = true; }
            objects.Clear(); scenes.Clear(); prefabs.Clear(); destroyQueue.Clear(); Resources.cache.Clear();
            nextKeys.Clear(); keys.Clear(); pendingScene = null; pendingAwake = null; Errors.Clear();
            Application.loadedLevelName = ""; Time.frameCount = 0; Time.time = 0;
            MainThreadScheduler = new HistoricalScheduler();
        }

        public static void RunFrames(int count) { for (var i = 0; i < count; i++) RunFrame(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameSeconds)); }

        /// <summary>Start before the first Update, Update on active objects, timers, destruction, then a pending scene load.</summary>
        public static void RunFrame() { RunFrame(null); }

        /// <summary>A frame whose input (a click, say) is handled after the Starts and before the Updates, as the UI's event system does.</summary>
        public static void RunFrame(Action input)
        {
            keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
            Time.frameCount++;
            Time.time += FrameSeconds;
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.started)) { if (Runs(b) && !b.started) { b.started = true; Call(b, "Start"); } }
            Exception failed = null;
            if (input != null) { try { input(); } catch (Exception e) { failed = e; } }
            foreach (var b in Live<MonoBehaviour>().Where(b => b.started)) { if (Runs(b)) Call(b, "Update"); }
            var until = MainThreadScheduler.Now + TimeSpan.FromSeconds(FrameSeconds);
            while (MainThreadScheduler.Now < until)
            {
                try { MainThreadScheduler.AdvanceTo(until); } catch (Exception e) { MainThreadScheduler.Stop(); LogException(e); }
            }
            EndOfFrame();
            keys.Clear();
            if (failed != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }
        static List<T> Live<T>() { return objects.Where(o => !o.destroyed && !o.asset).SelectMany(o => o.components.OfType<T>()).ToList(); }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList(); destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                var name = pendingScene; pendingScene = null;
                foreach (var o in objects.Where(o => o.transform.parent == null && !o.keep && !o.asset && !o.destroyed).ToList()) DestroyNow(o);
                Application.loadedLevelName = name;
                Action builder;
                if (!scenes.TryGetValue(name, out builder)) throw new InvalidOperationException("no scene " + name);
                BuildScene(builder);
            }
        }

        /// <summary>Runs a builder with Awake held back until all its objects and fields are set, as a scene load does.</summary>
        static void BuildScene(Action builder)
        {
            var outer = pendingAwake;
            pendingAwake = new List<Component>();
            try { builder(); }
            finally
            {
                var list = pendingAwake; pendingAwake = outer;
                foreach (var c in list) TryAwake(c);
            }
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Added(Component c)
        {
            if (pendingAwake != null) pendingAwake.Add(c); else TryAwake(c);
        }

        static void TryAwake(Component c)
        {
            if (c.awoken || c.destroyed || c.gameObject.asset || !c.gameObject.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (pendingAwake != null) return;
            foreach (var c in go.components.ToList()) TryAwake(c);
            foreach (Transform child in go.transform) if (child.gameObject.activeSelf) AwakeTree(child.gameObject);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }

        static void Call(Component c, string method)
        {
            var m = FindMethod(c.GetType(), method);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { null }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on; tests read Errors.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        static void LogException(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.SetParent(null, false);
                objects.Remove(go);
                return;
            }
            var comp = o as Component;
            if (comp != null)
            {
                comp.destroyed = true;
                if (comp.awoken) Call(comp, "OnDestroy");
                comp.gameObject.components.Remove(comp);
                return;
            }
            o.destroyed = true;
        }

        internal static GameObject LoadPrefab(string path)
        {
            Func<GameObject> builder;
            if (!prefabs.TryGetValue(path, out builder)) return null;
            buildingAsset = true;
            try { return builder(); } finally { buildingAsset = false; }
        }

        /// <summary>Instantiate: copies the hierarchy and the serialized fields, pointing references inside it at the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var outer = pendingAwake;
            pendingAwake = new List<Component>();
            GameObject copy;
            try
            {
                copy = CopyTree(original, null, map);
                copy.name = original.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally { var list = pendingAwake; pendingAwake = outer; if (outer != null) outer.AddRange(list); else foreach (var c in list) TryAwake(c); }
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var saved = buildingAsset; buildingAsset = false;
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            buildingAsset = saved;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized) continue;
                    var value = f.GetValue(from);
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, Remap(value, map));
                }
            }
        }

        /// <summary>
        /// Only value types, strings, Unity objects and arrays or Lists of them are copied. Unity's
        /// Instantiate also copies fields that hold [Serializable] classes, which are skipped here.
        /// </summary>
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (o != null) { Object to; return map.TryGetValue(o, out to) ? to : o; }
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(list.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public static class Resources
    {
        /// <summary>The game's Resources folder (src/Resources, copied beside the program).</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            path = path.Replace('\\', '/');
            Object found;
            if (cache.TryGetValue(path, out found)) return found;
            found = Engine.LoadPrefab(path);
            if (found == null)
            {
                var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
                if (file != null) found = FromFile(file);
            }
            if (found != null) cache[path] = found;
            return found;
        }

        public static Object Load(string path, Type type) { var o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>Every asset of type T in the folder at path (or the one asset at path), by name in numeric order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) { var one = Load<T>(path); return one == null ? new T[0] : new[] { one }; }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .OrderBy(f => Path.GetFileNameWithoutExtension(f), NumericOrder.Instance)
                .Select(f => Load(Path.GetRelativePath(root, Path.ChangeExtension(f, null)))).OfType<T>().ToArray();
        }

        static Object FromFile(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": case ".txt": case ".bytes": case ".lua": case ".csv": case ".xml":
                    return new TextAsset(File.ReadAllText(file)) { name = name };
                case ".png": case ".jpg":
                    return new Sprite { name = name };
                case ".wav": case ".ogg": case ".mp3":
                    return new AudioClip { name = name };
            }
            return null;
        }

        class NumericOrder : IComparer<string>
        {
            public static readonly NumericOrder Instance = new NumericOrder();
            public int Compare(string a, string b)
            {
                var pa = System.Text.RegularExpressions.Regex.Match(a, @"^(.*?)(\d+)$");
                var pb = System.Text.RegularExpressions.Regex.Match(b, @"^(.*?)(\d+)$");
                if (pa.Success && pb.Success && pa.Groups[1].Value == pb.Groups[1].Value)
                    return long.Parse(pa.Groups[2].Value).CompareTo(long.Parse(pb.Groups[2].Value));
                return string.CompareOrdinal(a, b);
            }
        }
    }

    public static class Application
    {
        static string persistent;
        /// <summary>A writable folder; settable, so tests use their own.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null) persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "maiden");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>At the end of the frame the scene's objects go (all but those kept by DontDestroyOnLoad) and the named scene is built.</summary>
        public static void LoadLevel(string name) { Engine.pendingScene = name; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
        /// <summary>A held key lasts one frame, so it is always the frame it went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 1/60 second here, unlike Unity, where deltaTime is the
        /// measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameSeconds; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>The max is excluded.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        /// <summary>
        /// NextDouble is always below 1, so max is never returned, unlike Unity's float Range,
        /// which includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static Vector2 insideUnitCircle
        {
            get
            {
                var angle = random.NextDouble() * 2 * Math.PI;
                var r = Math.Sqrt(random.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }
    }
}
