// Stand-in for the Unity engine: objects, game objects, components, behaviours, their messages
// and the copying of hierarchies (Instantiate).
#pragma warning disable SYSLIB0050 // the Serializable / NonSerialized marks are what the engine reads
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public class Object
    {
        internal string objName = "";
        internal bool destroyed;
        internal virtual Object NameOwner => this;

        public string name { get => NameOwner.objName; set => NameOwner.objName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && Dead(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => Dead(this) ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Destroyed at the end of the frame (messages OnDisable, OnDestroy then).</summary>
        public static void Destroy(Object obj) { if (!Dead(obj)) EngineHost.doomed.Add(obj); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here. In Unity, destroying an asset with
        /// false passed is refused with an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineHost.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // Any game object is kept, wherever it sits in the hierarchy. Unity honours
            // DontDestroyOnLoad only for root objects or components on them, and warns otherwise.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keep = true;
        }

        /// <summary>Components (or game objects) of the type on active objects in the scene.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// Copies a game object (or a component's game object) with its whole hierarchy. Fields are
        /// copied by the engine's serialization rule; references into the copied hierarchy are
        /// re-pointed to the copies. Other objects (textures, materials) are copied shallowly.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.objName = original.objName + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<(Component src, Component copy)>();
            GameObject top;
            EngineHost.suppress++;
            try
            {
                top = CopyTree(root, null, map, made);
                foreach (var (src, copy) in made) if (!(src is Transform)) Cloner.CopyComponent(src, copy, map);
            }
            finally { EngineHost.suppress--; }
            top.objName = root.objName + "(Clone)";
            if (EngineHost.suppress == 0) foreach (var (_, copy) in made) copy.Sync();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> made)
        {
            var go = new GameObject(src.objName) { selfActive = src.selfActive, tag = src.tag };
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) t.Link(parent);
            made.Add((st, t));
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var n = go.AddRaw(c.GetType());
                map[c] = n;
                made.Add((c, n));
            }
            foreach (var k in st.kids) CopyTree(k.gameObject, t, map, made);
            return go;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, keep, template;

        /// <summary>
        /// Any string is accepted here. Unity throws when a tag that is not defined in the project
        /// is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            objName = name;
            template = EngineHost.buildingTemplate;
            comps.Add(new Transform { go = this });
            if (!template) EngineHost.objects.Add(this);
        }

        public Transform transform => (Transform)comps[0];
        public bool activeSelf => selfActive;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT) if (!t.go.selfActive) return false;
                return true;
            }
        }

        /// <summary>Activating runs Awake (first time) and OnEnable down the tree; deactivating
        /// stops the tree's coroutines and runs OnDisable.</summary>
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            var tree = transform.Tree();
            var before = tree.ConvertAll(g => g.activeInHierarchy);
            selfActive = value;
            Transform.Refresh(tree, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = AddRaw(type);
            c.Sync();
            return c;
        }

        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (EngineHost.suppress > 0 && EngineHost.buildingLevel && !template) EngineHost.levelNew.Add(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T x) return x;
            return default;
        }
        public T[] GetComponents<T>() => comps.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

        /// <summary>Depth first, this object first; only active objects unless asked.</summary>
        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (var go in transform.Tree())
                if (includeInactive || go.activeInHierarchy)
                    foreach (var c in go.comps) if (c is T x) found.Add(x);
            return found.ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        /// <summary>Calls the method (private too) on every behaviour of this active object, chosen
        /// as Messages.Find says.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour b && Messages.Send(b, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + objName + ")");
        }

        /// <summary>An active object by name, or by path "a/b" ("/a/b": from a root).</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || go.objName != parts[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform.parentT != null) continue;
                var t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.kids.Find(k => k.go.objName == parts[i] && k.go.selfActive);
                if (t != null) return t.go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override Object NameOwner => go;
        internal virtual void Sync() { }

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public Camera camera => GetComponent<Camera>();
        public AudioSource audio => GetComponent<AudioSource>();
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            go.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled { get => on; set { if (on != value) { on = value; Sync(); } } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        /// <summary>Awake on first activation, then OnEnable / OnDisable as the behaviour becomes
        /// enabled and active or stops being so. Nothing runs while a level or prefab is built.</summary>
        internal override void Sync()
        {
            if (EngineHost.suppress > 0 || destroyed || go.template) return;
            bool act = go.activeInHierarchy;
            if (act && !awoken)
            {
                awoken = true;
                Messages.Run(this, "Awake");
                if (destroyed) return;
                act = go.activeInHierarchy;
            }
            bool want = act && on;
            if (want == live) return;
            live = want;
            Messages.Run(this, want ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var it = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return EngineHost.StartRoutine(this, it, methodName);
        }
        public void StopCoroutine(string methodName) => EngineHost.StopRoutines(this, c => c.method == methodName);
        public void StopAllCoroutines() => EngineHost.StopRoutines(this, c => true);

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
    }

    /// <summary>Finds and calls behaviour methods by name, private ones included.</summary>
    static class Messages
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The most derived class declaring the name wins (so an override is reached). Among its
        /// methods, with a value: a one-parameter overload it fits, else a parameterless one. Without:
        /// a parameterless one, else a one-parameter one taking null.</summary>
        internal static MethodInfo Find(Type type, string name, object value)
        {
            var key = (type, name, value?.GetType());
            if (cache.TryGetValue(key, out var hit)) return hit;
            MethodInfo one = null, none = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && one == null && none == null; t = t.BaseType)
                foreach (var m in t.GetMethods(All))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) none ??= m;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one ??= m;
                }
            return cache[key] = value != null ? one ?? none : none ?? one;
        }

        internal static bool Send(MonoBehaviour b, string name, object value)
        {
            var m = Find(b.GetType(), name, value);
            if (m == null) return false;
            Call(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        internal static void Run(MonoBehaviour b, string name)
        {
            var m = Find(b.GetType(), name, null);
            if (m != null && m.GetParameters().Length == 0) Call(b, m, null);
        }

        /// <summary>A method returning IEnumerator runs as a coroutine. Exceptions are logged and
        /// the loop goes on, as in the engine.</summary>
        static void Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(b, args);
                if (r is IEnumerator it) EngineHost.StartRoutine(b, it, m.Name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    /// <summary>Field copying for Instantiate: public and [SerializeField] fields of serializable types
    /// for scripts; all fields for the engine's own components.</summary>
    static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).on = b.on;
            CopyFields(src, dst, map);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!own && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as int[][] or List<int[]> pass this check and are copied,
            // while Unity's serializer skips fields of nested array or list types.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Assembly == engine || Marked(t);
            return Marked(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        static bool Marked(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null field of a [Serializable] class stays null in the copy. Unity's
                // serializer fills such a field with a new default instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Copy(e, map));
                    return nl;
            }
            if (v.GetType().IsValueType) return v;
            var ty = v.GetType();
            var n = ty.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(ty, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ty);
            CopyFields(v, n, map);
            return n;
        }
    }
}
