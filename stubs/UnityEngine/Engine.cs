// A plain stand-in for the Unity engine (see README): objects, components, Instantiate / Destroy, messages and the
// game loop, written from what the game's scripts call. It renders nothing; the host (example/) drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>Marks a private field that Instantiate copies, as Unity's serializer does.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        internal virtual bool Dead => destroyed;

        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null ? b.Dead : b is null && a.Dead);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
        /// <summary>
        /// The rotation is ignored, unlike Unity, where the copy takes that rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, position);

        /// <summary>Takes the object (a GameObject with its children, or a component) away at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A component is removed at once rather than at the end of the frame as in Unity, and
            // destroying a Transform does nothing here instead of logging Unity's error.
            if (obj is Component c && !(c is Transform)) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else if (obj is GameObject g) Engine.toDestroy.Add(g);
        }

        static T Clone<T>(T original, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                for (var t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                            f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
            copy.name = source.name + "(Clone)";
            copy.transform.position = position ?? source.transform.position;
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            copy.transform.parent = parent;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            // Only generic lists are copied with their references remapped. Arrays and instances
            // of plain serializable classes are shared with the original, whereas Unity's
            // serializer gives the copy its own.
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copied = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copied.Add(MapValue(item, map));
                return copied;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Components on inactive children are included, unlike Unity's GetComponentsInChildren,
        /// which skips them unless asked to include inactive ones.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options are ignored, so a message that no script receives raises no error,
            // unlike Unity with RequireReceiver.
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName, value);
        }

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal bool started;
        internal override bool Dead => destroyed || gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>What the engine does when the component's object first runs (Start, play on awake).</summary>
        internal virtual void Begin() { }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => _parent; set => SetParent(value); }
        public Vector3 position
        {
            // Only the parent's position counts: its rotation and scale do not move or scale the
            // child, unlike in Unity.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        /// <summary>Changes the parent, the object keeping its place in the world.</summary>
        public void SetParent(Transform newParent)
        {
            var keep = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            position = keep;
        }

        public void Rotate(Vector3 eulers) => eulerAngles += eulers;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition, offsetMin, offsetMax;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Pending { behaviour = this, method = methodName, due = Time.time + time });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.behaviour == (object)this && i.method == methodName);

        /// <summary>Runs the routine up to its first yield now, then one step a frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // What the routine yields is not looked at, so it resumes on every frame and a wait it
            // yields is not waited for, unlike in Unity.
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
        }

        public static void print(object message) => Debug.Log(message);

        internal override void Begin() => Engine.Call(this, "Start", null);
    }

    /// <summary>The loop that Unity runs, and the hooks of the host (example/): scenes, steps, quit.</summary>
    public static class Engine
    {
        public const float FixedStep = 0.02f;
        internal class Pending { public MonoBehaviour behaviour; public string method; public float due; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<(MonoBehaviour behaviour, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static List<GameObject> toDestroy = new List<GameObject>();
        internal static string sceneToLoad;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested { get; internal set; }
        public static string CurrentScene { get; private set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Takes the object and its children out of the scene: it is then a prefab, to be instantiated.</summary>
        public static T Prefab<T>(T prefab) where T : Object
        {
            var root = prefab as GameObject ?? ((Component)(Object)prefab).gameObject;
            foreach (var t in root.GetComponentsInChildren<Transform>()) objects.Remove(t.gameObject);
            return prefab;
        }

        /// <summary>Every object of the scene goes, the named scene is built and its objects start.</summary>
        public static void LoadScene(string name)
        {
            foreach (var g in objects) g.destroyed = true;
            objects.Clear(); invokes.Clear(); coroutines.Clear(); toDestroy.Clear();
            Physics.touching.Clear();
            sceneToLoad = null;
            CurrentScene = name;
            scenes[name]();
            StartPending();
        }

        /// <summary>Start of each active, enabled component that has not started yet, those it makes included.</summary>
        static void StartPending()
        {
            for (int i = 0; i < objects.Count; i++)
                if (!objects[i].destroyed && objects[i].activeInHierarchy)
                    foreach (var c in objects[i].components.ToList())
                        if (!c.started && (!(c is Behaviour b) || b.enabled)) { c.started = true; c.Begin(); }
        }

        public static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);
        internal static List<T> Active<T>() => Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        /// <summary>Steps the loop for that many seconds of frames.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FixedStep)); i++) Step();
        }

        /// <summary>One frame and one fixed step.</summary>
        public static void Step()
        {
            // Every frame lasts exactly FixedStep scaled by timeScale and runs FixedUpdate once,
            // while Unity's frames vary and may run FixedUpdate zero or several times.
            Time.deltaTime = FixedStep * Time.timeScale;
            Time.time += Time.deltaTime;
            StartPending();
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.deltaTime);
            }
            Broadcast("Update");
            foreach (var p in invokes.Where(p => p.due <= Time.time).OrderBy(p => p.due).ToList())
                if (invokes.Remove(p) && !p.behaviour.Dead) Call(p.behaviour, p.method, null);
            foreach (var co in coroutines.ToList())
                if (co.behaviour.Dead || !Guard(() => co.routine.MoveNext())) coroutines.Remove(co);
            foreach (var a in Active<AudioSource>()) a.Advance(Time.deltaTime);
            foreach (var g in toDestroy.ToList())
            {
                g.transform.parent = null;
                // Objects are removed without any OnDestroy message being sent, unlike in Unity.
                foreach (var t in g.GetComponentsInChildren<Transform>()) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
            }
            toDestroy.Clear();
            invokes.RemoveAll(p => p.behaviour.Dead);
            if (sceneToLoad != null) LoadScene(sceneToLoad);
        }

        static void Broadcast(string message)
        {
            foreach (var b in Active<MonoBehaviour>())
                if (b.enabled && b.started && !b.Dead) Call(b, message, null);
        }

        /// <summary>Calls the method of that name on the behaviour, public or not, with the argument when it takes one.</summary>
        public static void Call(MonoBehaviour behaviour, string name, object arg)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = key.Item1; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(behaviour, m.GetParameters().Length == 0 ? null : new[] { arg }));
        }

        /// <summary>Prints what a script throws, as Unity's console does, and goes on.</summary>
        static bool Guard(Func<object> action)
        {
            try { return action() is true; }
            catch (Exception e) { Console.WriteLine((e is TargetInvocationException t ? t.InnerException : e).ToString()); return false; }
        }
        static void Guard(Action action) => Guard(() => { action(); return null; });
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
