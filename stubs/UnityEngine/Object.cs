// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }

    public class Object
    {
        static int _nextId;
        readonly int _id = ++_nextId;
        internal bool _destroyed;
        string _name;

        public virtual string name { get => _name ?? ""; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => _id;

        static bool IsNull(Object o) => o is null || o._destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);

        /// <summary>Destroyed at the end of the frame (or after t seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineHost.After(t, () => EngineHost.QueueDestroy(obj));
            else EngineHost.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g._components).OfType<T>().Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        }

        internal virtual void DestroyNow() { _destroyed = true; }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _dontDestroy;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            _all.Add(this);
        }

        internal static IEnumerable<GameObject> SceneObjects() => _all.Where(g => !g._isAsset && !g._destroyed).ToList();
        internal static void ClearAll() { foreach (var g in Enumerable.Reverse(_all.ToList())) g.DestroyNow(); _all.Clear(); } // the newest first, as they may lean on older ones

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy);
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene => SceneManager.GetActiveScene();
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Lifecycle.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform) == type || Serializer.IsUi(type))
            {
                if (!(_transform is RectTransform)) { var rt = new RectTransform(); rt.CopyFrom(_transform); ReplaceTransform(rt); }
                if (typeof(RectTransform) == type) return _transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (!_isAsset && !EngineHost.Building) Lifecycle.Added(c);
            return c;
        }
        internal void Attach(Component c) { c._gameObject = this; _components.Add(c); }
        internal void ReplaceTransform(Transform t)
        {
            var old = _transform;
            _components[_components.IndexOf(old)] = t;
            t._gameObject = this;
            _transform = t;
            foreach (var child in old._children.ToList()) child._parent = t;
            t._children.AddRange(old._children);
            if (old._parent != null) { var i = old._parent._children.IndexOf(old); old._parent._children[i] = t; t._parent = old._parent; }
        }

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public Component GetComponent(string type) => _components.FirstOrDefault(c => c.GetType().Name == type && !c._destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Descend(this, includeInactive).SelectMany(g => g.GetComponents(type)).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Descend(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        static IEnumerable<GameObject> Descend(GameObject g, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var child in g._transform._children.ToList())
                foreach (var d in Descend(child.gameObject, includeInactive)) yield return d;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToList())
            {
                var m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                var root = SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g._transform.parent == null && g.name == parts[0]);
                var t = root == null ? null : root._transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            foreach (var child in _transform._children.ToList()) child.gameObject.DestroyNow();
            if (activeInHierarchy) Lifecycle.Disable(this, true);
            foreach (var c in _components.ToList()) { Lifecycle.Destroyed(c); c._destroyed = true; }
            _transform._parent?._children.Remove(_transform);
            _destroyed = true;
            _all.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            if (this is Transform) { gameObject.DestroyNow(); return; }
            if (this is Behaviour b && b.enabled && gameObject.activeInHierarchy) Lifecycle.Call(this, "OnDisable");
            Lifecycle.Destroyed(this);
            _destroyed = true;
            gameObject._components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject == null || gameObject._isAsset || !gameObject.activeInHierarchy) return;
                if (value) Lifecycle.Enable(this); else Lifecycle.Call(this, "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
        internal void SetEnabledRaw(bool value) => _enabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopAllCoroutines(this);
        public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => EngineHost.IsInvoking(this, methodName);
        public bool IsInvoking() => EngineHost.IsInvoking(this, null);
        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>Calls the message methods (Awake, OnEnable, Start, ...) that a script declares.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return _methods[(type, name)] = m;
        }

        internal static object Call(Component c, string name)
        {
            if (!(c is MonoBehaviour)) return null;
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour mb && !mb._awoken) { mb._awoken = true; Call(c, "Awake"); }
        }

        internal static void Enable(Behaviour b)
        {
            Awake(b);
            if (b._destroyed || !b.enabled || !b.gameObject.activeInHierarchy) return;
            Call(b, "OnEnable");
            if (b is MonoBehaviour mb && !mb._started) EngineHost.ScheduleStart(mb);
        }

        internal static void Added(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            Awake(c);
            if (c is Behaviour b && b.enabled) Enable(b);
        }

        /// <summary>Awake, then OnEnable, for every component of a hierarchy that has just become active.</summary>
        internal static void Activate(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            var comps = root.GetComponentsInChildren<Component>(false);
            foreach (var c in comps) if (!c._destroyed && c.gameObject.activeInHierarchy) { Awake(c); if (c is Behaviour b && b.enabled) Enable(b); }
        }

        internal static void Disable(GameObject root, bool destroying)
        {
            foreach (var c in root.GetComponentsInChildren<Behaviour>(true))
            {
                if (!c.enabled) continue;
                if (c is MonoBehaviour mb && !mb._awoken) continue;
                Call(c, "OnDisable");
                if (c is MonoBehaviour m) EngineHost.StopAllCoroutines(m);
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go._isAsset || EngineHost.Building) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Disable(go, false);
        }

        internal static void Destroyed(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb._awoken) Call(c, "OnDestroy");
                EngineHost.StopAllCoroutines(mb);
                EngineHost.CancelInvoke(mb, null);
            }
        }
    }
}
