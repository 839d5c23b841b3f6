// Stand-in for the Unity engine's object model and player loop: scene objects, components, message
// methods found by name, coroutines, Instantiate, Destroy and scene loading. No rendering. Host is not a
// Unity class: it is how the host program (play/) and the tests drive the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static string pending_scene;
        internal static int frame;
        static bool building;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Takes a host-built object and its children out of the scene: a prefab asset.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        public static void Frame()
        {
            Wake();
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.gameObject.activeInHierarchy) Send(b, "Update");
            RunCoroutines(false);
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step();
            RunCoroutines(true);
            foreach (GameObject go in destroyed) Remove(go);
            destroyed.Clear();
            if (pending_scene != null) LoadPending();
            frame++;
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--) Frame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every object, coroutine and input: a new start in the same process.</summary>
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); destroyed.Clear();
            pending_scene = null; frame = 0; PlayerPrefs.file = null;
            Input.keysDown.Clear(); Input.axes.Clear(); Input.mousePosition = Vector3.zero;
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour b && b.enabled) list.Add(b);
            return list;
        }

        internal static void Wake()
        {
            if (building) return;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
        }

        internal static void Send(object target, string message)
        {
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = target.GetType().GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.Log("Exception in " + target.GetType().Name + "." + message + ": " + e.InnerException); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.endOfFrame == endOfFrame && c.at <= Time.time && coroutines.Contains(c) && c.owner.gameObject.activeInHierarchy)
                    if (!c.Step()) coroutines.Remove(c);
        }

        static void Remove(GameObject go)
        {
            objects.Remove(go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            go.transform.parent?.children.Remove(go.transform);
            foreach (Transform child in go.transform.children.ToArray()) Remove(child.gameObject);
        }

        static void LoadPending()
        {
            string scene = pending_scene;
            pending_scene = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.transform.root.gameObject.kept) Remove(go);
            building = true;
            try { scenes[scene](); } finally { building = false; }
            Wake();
        }

        internal static T Clone<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        if (!f.IsInitOnly) f.SetValue(pair.Value, Map(f.GetValue(from), map));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Wake();
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Map(item, map));
                return copy;
            }
            return value;
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only GameObjects are destroyed here, and passing a component does nothing, unlike Unity,
        /// which removes that component from its object.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject go) Host.destroyed.Add(go); }
        /// <summary>
        /// Only a GameObject is accepted here, and a component throws InvalidCastException, unlike
        /// Unity, which keeps the component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Host.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Host.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes here: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = Attach((Component)Activator.CreateInstance(type));
            // Wake sends Awake to every behaviour in the scene not yet woken, and to none while a
            // scene is being built. Unity's AddComponent instead wakes just the added component at
            // once.
            Host.Wake();
            return c;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(list);
            return list.ToArray();
        }

        void Collect<T>(List<T> list)
        {
            if (!activeInHierarchy) return;
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.Collect(list);
        }

        /// <summary>
        /// Matches the whole name only, unlike Unity, where a name with slashes is read as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Host.objects.Find(go => go.name == name && go.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            foreach (Vector3 n in new[] { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward, -Vector3.forward })
            {
                Vector3 u = new Vector3(n.y, n.z, n.x), v = Vector3.Cross(n, u);
                int i = vertices.Count;
                vertices.AddRange(new[] { (n - u - v) / 2, (n + u - v) / 2, (n + u + v) / 2, (n - u + v) / 2 });
                triangles.AddRange(new[] { i, i + 1, i + 2, i, i + 2, i + 3 });
            }
            var mesh = new Mesh { name = type.ToString(), vertices = vertices.ToArray(), triangles = triangles.ToArray(), uv = new Vector2[vertices.Count] };
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().mesh = mesh;
            // Only a MeshFilter and a BoxCollider are added and every uv is zero, unlike Unity's
            // cube, which also has a MeshRenderer and mapped uvs.
            go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public enum PrimitiveType { Cube }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            if (c.Step()) Host.coroutines.Add(c);
            return c;
        }

        public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float at;
        internal bool endOfFrame;

        /// <summary>Runs to the next yield and notes when to go on; false once the routine ends.</summary>
        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            endOfFrame = routine.Current is WaitForEndOfFrame;
            at = Time.time + (routine.Current is WaitForSeconds w ? w.seconds : endOfFrame ? 0f : Time.deltaTime / 2);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts this fixed 0.02 s and time is frames times that, unlike Unity, where
        /// deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time => Host.frame * deltaTime;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        /// <summary>
        /// Positions here use only the parents' positions and rotations, unlike Unity, where a
        /// parent's scale also moves its children.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
    }

    /// <summary>A UI element's transform: its position is in screen pixels.</summary>
    public class RectTransform : Transform { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built by the host's builder of that name at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.pending_scene = sceneName;
    }
}
