// Stand-in for the Unity engine (not Unity itself): the player loop that the example host drives.
// It builds scenes with the host's builders, sends the scripts their messages frame by frame, runs
// Invoke, coroutines and delayed Destroy, and copies prefabs as Instantiate does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<Rigidbody, HashSet<Collider>> touching = new Dictionary<Rigidbody, HashSet<Collider>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene, pendingScene;
        static int deferAwake, frame;
        public static bool Quitting { get; internal set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Marks an object built by a scene builder as a prefab: it stays out of the scene.
        public static T Prefab<T>(T obj) where T : Object
        {
            ((obj as Component)?.gameObject ?? obj as GameObject).prefab = true;
            return obj;
        }

        // Starts a new run: nothing in the scene, time at zero, empty PlayerPrefs, then the first scene.
        public static void Start(string scene)
        {
            foreach (var o in objects.ToList()) Kill(o);
            objects.Clear(); destroys.Clear(); invokes.Clear(); coroutines.Clear(); touching.Clear();
            PlayerPrefs.values.Clear();
            Time.time = frame = 0; Quitting = false;
            pendingScene = scene;
            Frame();
        }

        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => o.InScene).ToList();
        public static string ActiveScene => activeScene;

        public static void Press(KeyCode key, int frames)
        {
            Input.down.Add(key);
            Input.held[key] = frames;
        }
        public static void Look(float dx, float dy) => (Input.mouseX, Input.mouseY) = (dx, dy);

        public static void Frame()
        {
            if (pendingScene != null) Load();
            frame++;
            Time.time = frame * Time.deltaTime;
            var scripts = Scripts();
            foreach (var mb in scripts.Where(Running))
                if (!mb.started) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in scripts.Where(Running)) Send(mb, "Update");
            foreach (var mb in scripts.Where(Running)) Send(mb, "LateUpdate");
            // Physics steps here, once per frame after Update and LateUpdate, while Unity runs its
            // physics steps before Update.
            Physics.Step();
            foreach (var call in invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(call);
                if (call.mb) Send(call.mb, call.method);
            }
            // Coroutines resume here after LateUpdate and physics, while Unity resumes a yield of
            // null between Update and LateUpdate; any yielded value but WaitForSeconds waits one
            // frame here, where Unity gives values such as WaitForEndOfFrame or a nested coroutine
            // their own meaning.
            foreach (var c in coroutines.ToList())
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.frame < frame && c.resumeAt <= Time.time + 1e-4f) Step(c);
            foreach (var d in destroys.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }
            Input.EndFrame();
        }

        internal static void Step(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); more = false; }
            if (!more) coroutines.Remove(c);
            else c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static List<MonoBehaviour> Scripts(GameObject root = null) =>
            (root == null ? objects.Where(o => o.InScene) : Tree(root)).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        static bool Running(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.InScene && mb.gameObject.activeInHierarchy;

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));

        // Calls a script's message, private ones included; an exception is printed and the frame goes on.
        internal static void Send(Object target, string method, params object[] args)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (deferAwake > 0 || mb.awoken || !mb.gameObject.InScene || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }
        internal static void AwakeTree(GameObject go) { foreach (var mb in Scripts(go)) Awake(mb); }

        static void Load()
        {
            // Unloading a scene here sends its scripts no OnDisable or OnDestroy, which Unity
            // does.
            foreach (var o in objects.Where(o => o.transform.parent is null && !o.keep).ToList()) Kill(o);
            touching.Clear();
            activeScene = pendingScene;
            pendingScene = null;
            deferAwake++;
            scenes[activeScene]();
            deferAwake--;
            foreach (var mb in Scripts()) Awake(mb);
        }

        static void Kill(Object obj)
        {
            if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; return; }
            var go = (GameObject)obj;
            if (go.destroyed) return;
            go.transform.SetParent(null, false);
            foreach (var o in Tree(go).ToList())
            {
                o.destroyed = true;
                o.components.ForEach(k => k.destroyed = true);
                objects.Remove(o);
            }
        }

        // Instantiate: copies the hierarchy, its components and their fields; references to objects
        // inside the original point at their copies, and event listeners are copied the same way.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            deferAwake++;
            var copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            if (parent) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.SetPositionAndRotation(position.Value, rotation.Value);
            // References in every instance field, private ones included, are remapped here, while
            // Unity's Instantiate carries over only serialized fields.
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                        else if (v is UnityEvent e) f.SetValue(c, e.Copy(map));
                    }
            deferAwake--;
            AwakeTree(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = go;
            map[src.transform] = go.transform;
            (go.transform.localPosition, go.transform.localRotation, go.transform.localScale) =
                (src.transform.localPosition, src.transform.localRotation, src.transform.localScale);
            foreach (var c in src.components.Skip(1))
            {
                var k = c.Copy();
                k.go = go;
                if (k is MonoBehaviour mb) mb.awoken = mb.started = false;
                go.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in src.transform) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
    }
}
