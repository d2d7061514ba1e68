// Stand-in for the Unity engine: what the scene deserializer does (filling serialized references with
// child objects, prefab descriptions loaded from Resources) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>An engine control's reference that a scene always sets (a scroll view's content, a field's text).</summary>
    [AttributeUsage(AttributeTargets.Field)] internal sealed class SceneWiredAttribute : Attribute { }

    internal static class Serializer
    {
        const int MaxDepth = 8;
        static readonly Assembly Engine = typeof(Object).Assembly;
        static readonly Type[] EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(EventSystems.UIBehaviour) };
        [ThreadStatic] static List<Type> _building;

        internal static bool IsUi(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine.UI") || typeof(EventSystems.UIBehaviour).IsAssignableFrom(t);

        internal static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (var t = type; t != null && !EngineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all ? !f.IsLiteral : IsSerialized(f)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType && !typeof(Events.UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == Engine && t.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        static bool IsList(Type t, out Type element)
        {
            element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null;
        }

        /// <summary>Fills each empty serialized reference of c (and of its serializable members) as the scene would have set it.</summary>
        internal static void Fill(object target, IDictionary<string, int> arrays, int depth, Transform owner = null)
        {
            owner = owner ?? (target as Component)?.transform;
            _building = _building ?? new List<Type>();
            _building.Add(target.GetType());
            try
            {
                foreach (var f in Fields(target.GetType(), false))
                {
                    if (f.DeclaringType.Assembly == Engine && !f.IsDefined(typeof(SceneWiredAttribute))) continue;
                    var ft = f.FieldType;
                    var value = f.GetValue(target);
                    if (IsList(ft, out var el))
                    {
                        int n = arrays != null && arrays.TryGetValue(f.Name, out var len) ? len : 0;
                        var count = (value as ICollection)?.Count ?? 0;
                        if (n == 0 || count >= n || !typeof(Object).IsAssignableFrom(el) && el.IsValueType) { if (value == null) f.SetValue(target, NewList(ft, el, 0)); continue; }
                        var list = NewList(ft, el, n);
                        for (int i = 0; i < n; i++)
                        {
                            // An array inside each item has the length given for "field.array".
                            var item = typeof(Object).IsAssignableFrom(el) ? Make(el, owner, $"{f.Name}[{i}]", depth,
                                arrays?.Where(a => a.Key.StartsWith(f.Name + ".")).ToDictionary(a => $"{f.Name}[{i}]" + a.Key.Substring(f.Name.Length), a => a.Value)) : NewPlain(el, owner, depth);
                            if (ft.IsArray) ((Array)list).SetValue(item, i); else ((IList)list).Add(item);
                        }
                        f.SetValue(target, list);
                    }
                    else if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if (value as Object == null) f.SetValue(target, Make(ft, owner, f.Name, depth, arrays));
                    }
                    else if (value == null && ft.IsClass && ft != typeof(string))
                        f.SetValue(target, NewPlain(ft, owner, depth));
                }
            }
            finally { _building.RemoveAt(_building.Count - 1); }
        }

        static object NewList(Type ft, Type el, int n) => ft.IsArray ? Array.CreateInstance(el, n) : Activator.CreateInstance(ft);

        static object NewPlain(Type t, Transform owner, int depth)
        {
            if (depth >= MaxDepth || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && !t.IsValueType) return null;
            var o = Activator.CreateInstance(t, true);
            if (!(o is Events.UnityEventBase)) Fill(o, null, depth + 1, owner);
            return o;
        }

        static object Make(Type t, Transform owner, string name, int depth, IDictionary<string, int> arrays = null)
        {
            if (depth >= MaxDepth) return null;
            if (t == typeof(GameObject)) return Child(owner, name, false).gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return Child(owner, name, t == typeof(RectTransform) || owner is RectTransform);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var type = t.IsAbstract ? Concrete(t) : t;
                if (type == null || _building.Contains(type)) return null;
                if (type.Assembly != Engine)
                {
                    var root = GameObject.SceneObjects().FirstOrDefault(g => g.transform.parent == null && g.GetComponent(type) != null);
                    if (root != null && owner != null && !owner.gameObject._isAsset) return root.GetComponent(type);
                }
                var tr = Child(owner, name, IsUi(type) || owner is RectTransform);
                var c = tr.gameObject.AddComponent(type);
                // An array inside it has the length given for "name.array".
                Fill(c, arrays?.Where(a => a.Key.StartsWith(name + ".")).ToDictionary(a => a.Key.Substring(name.Length + 1), a => a.Value), depth + 1);
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return t.IsAbstract ? null : ScriptableObject.CreateInstance(t);
            if (t.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        static Type Concrete(Type t) =>
            t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic) ? typeof(UI.Image) :
            t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : null;

        static Transform Child(Transform owner, string name, bool rect)
        {
            var go = new GameObject(name, rect);
            if (owner != null) { go._isAsset = owner.gameObject._isAsset; go.transform.SetParent(owner, false); }
            return go.transform;
        }

        // ---- prefab descriptions ----
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => x.FullName == name || x.Name == name).OrderBy(x => x.FullName == name ? 0 : 1).FirstOrDefault();
            return _types[name] = t;
        }

        /// <summary>Builds a prefab asset from a description: {"component": type, "components": [type or {"type": type, "fields": {...}}, ...], "arrays": {"field" or "field.field": n},
        /// "fields": {field: value or [{item's fields}, ...]}, "add": {"field.field/child": [type or {"type": type, "fields": {...}}, ...]}, "inactive": ["field.field[i]", ...]}
        /// ("add" puts components on the object a field path holds, or on children of it, their references to a component of that object pointing at it; "inactive" lists
        /// the objects saved inactive). A value "#field.field/child" refers to what that path holds in this prefab ("#" the root component), as a saved reference or a
        /// persistent listener's target ("m_OnClick": {"m_PersistentCalls": [{"m_Target": "#", "m_MethodName": "OnClick"}]}); fields are set once every component is there.</summary>
        internal static GameObject BuildPrefab(string path, string json)
        {
            var d = JObject.Parse(json);
            var type = FindType((string)d["component"]) ?? throw new InvalidOperationException($"{path}: no type {d["component"]}");
            var arrays = d["arrays"]?.ToObject<Dictionary<string, int>>();
            var go = EngineHost.Build(type, Path.GetFileName(path), null, arrays, true);
            var root = go.GetComponent(type) ?? (Component)go.transform;
            var toSet = new List<(object, JObject)>();
            foreach (var extra in d["components"] ?? new JArray())
            {
                var o = extra as JObject;
                var c = go.AddComponent(FindType((string)(o != null ? o["type"] : extra)));
                Fill(c, arrays, 0);
                if (o?["fields"] is JObject f) toSet.Add((c, f));
            }
            foreach (var p in (d["add"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                foreach (var extra in p.Value)
                {
                    var c = At(root, p.Name).AddComponent(FindType((string)((extra as JObject)?["type"] ?? extra)));
                    foreach (var f in Fields(c.GetType(), false).Where(f => typeof(Component).IsAssignableFrom(f.FieldType))) f.SetValue(c, c.GetComponent(f.FieldType));
                    Fill(c, arrays, 0);
                    if ((extra as JObject)?["fields"] is JObject f2) toSet.Add((c, f2));
                }
            if (d["fields"] is JObject fields) toSet.Add((root, fields));
            var outer = _prefab;
            _prefab = root;
            try { foreach (var (c, f) in toSet) SetFields(c, f); }
            finally { _prefab = outer; }
            foreach (var saved in d["inactive"]?.ToObject<string[]>() ?? new string[0]) At(root, saved).SetActive(false);
            return go;
        }

        [ThreadStatic] static Component _prefab;

        /// <summary>A saved reference: "#path" into the prefab being built, else an asset's path under Resources.</summary>
        static Object Reference(string path, Type type)
        {
            if (_prefab == null || !path.StartsWith("#")) return Resources.Load(path, type);
            var o = Walk(_prefab, path.Substring(1));
            if (type.IsInstanceOfType(o)) return (Object)o;
            var go = o as GameObject ?? ((Component)o).gameObject;
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }

        static GameObject At(object root, string path) { var o = Walk(root, path); return o as GameObject ?? ((Component)o).gameObject; }

        /// <summary>What a serialized field path ("_view._image", "" the root) holds, then its child named by each "/name", made if missing.</summary>
        static object Walk(object root, string path)
        {
            var parts = path.Split('/');
            object o = root;
            foreach (var name in parts[0].Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                var index = name.EndsWith("]") ? int.Parse(name.Substring(name.IndexOf('[') + 1).TrimEnd(']')) : -1;
                o = Fields(o.GetType(), true).First(x => x.Name == (index < 0 ? name : name.Remove(name.IndexOf('[')))).GetValue(o);
                if (index >= 0) o = ((IList)o)[index];
            }
            if (parts.Length == 1) return o;
            var go = o as GameObject ?? ((Component)o).gameObject;
            foreach (var child in parts.Skip(1))
            {
                var found = go.transform.Find(child);
                if (found != null) { go = found.gameObject; continue; }
                var c = new GameObject(child, go.transform is RectTransform) { _isAsset = go._isAsset };
                c.transform.SetParent(go.transform, false);
                go = c;
            }
            return go;
        }

        internal static void SetFields(object target, JObject fields)
        {
            foreach (var p in fields.Properties())
            {
                var f = Fields(target.GetType(), true).FirstOrDefault(x => x.Name == p.Name);
                // An engine component's state is set through its property (a collider's size, a renderer's material).
                var prop = f == null ? target.GetType().GetProperty(p.Name) ?? throw new InvalidOperationException($"{target.GetType().Name} has no field {p.Name}") : null;
                var type = f?.FieldType ?? prop.PropertyType;
                var current = f != null ? f.GetValue(target) : prop.GetValue(target);
                if (p.Value is JObject nested && current != null && !(current is string)) SetFields(current, nested);
                // the fields of each item of an array the description built
                else if (p.Value is JArray items && current is IList list && list.Count == items.Count && list.Cast<object>().All(x => x is Object) && items.All(x => x is JObject))
                    for (int i = 0; i < items.Count; i++) SetFields(list[i], (JObject)items[i]);
                else
                {
                    // A string for a reference is an asset's path under Resources, or "#path" into the prefab.
                    var value = p.Value.Type == JTokenType.String && typeof(Object).IsAssignableFrom(type) ? Reference((string)p.Value, type)
                        : p.Value.ToObject(type, Newtonsoft.Json.JsonSerializer.Create(JsonSettings));
                    if (f != null) f.SetValue(target, value); else prop.SetValue(target, value);
                    // The object built for a field that the description points elsewhere is not left in the prefab.
                    var built = (current as Component)?.gameObject ?? current as GameObject;
                    if (_prefab != null && built != null && built.name == p.Name && built != ((value as Component)?.gameObject ?? value as GameObject))
                        Object.DestroyImmediate(built);
                }
            }
        }
        internal static readonly Newtonsoft.Json.JsonSerializerSettings JsonSettings = new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = new FieldsResolver(), Converters = { new ReferenceConverter() } };
        /// <summary>A reference inside a list or plain item ("m_Target", an array of components) is read as Reference does.</summary>
        class ReferenceConverter : Newtonsoft.Json.JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type t, object existing, Newtonsoft.Json.JsonSerializer serializer) =>
                reader.TokenType == Newtonsoft.Json.JsonToken.String ? Reference((string)reader.Value, t) : Newtonsoft.Json.Linq.JToken.Load(reader).ToObject(t);
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer) => throw new NotSupportedException();
        }
        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.Assembly == Engine && objectType.IsValueType
                    ? objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList()
                    : base.GetSerializableMembers(objectType);
        }
    }

    /// <summary>Instantiate: copies a GameObject with its components, children and serialized values; references
    /// into the copied hierarchy point into the copy.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            bool was = EngineHost.Building;
            EngineHost.Building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(go, map, pairs);
                copy.name = go.name + "(Clone)";
                foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
                if (parent != null) copy.transform.SetParent(parent, worldStays);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { EngineHost.Building = was; }
            if (!EngineHost.Building) Lifecycle.Activate(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform) { _activeSelf = src._activeSelf, tag = src.tag, layer = src.layer };
            map[src] = dst;
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (var c in src._components.Where(c => !(c is Transform) && !c._destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform._children.ToList())
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform._parent = dst.transform;
                dst.transform._children.Add(cc.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.CopyFrom(st);
                return;
            }
            if (src is Behaviour sb) ((Behaviour)dst).SetEnabledRaw(sb.enabled);
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            foreach (var f in Serializer.Fields(src.GetType(), true))
            {
                if (!engine && !Serializer.IsSerialized(f) || f.IsInitOnly) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map, 0));
            }
        }

        static object Remap(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e: return e.CloneFor(map);
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Remap(item, map, depth));
                    return list;
            }
            var t = value.GetType();
            if (t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && depth < 8 && t.Namespace?.StartsWith("System") != true)
            {
                var copy = Activator.CreateInstance(t, true);
                foreach (var f in Serializer.Fields(t, true)) if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        static Object CloneAsset(Object original)
        {
            // In this stub a cloned asset takes every field value as it stands, so an array, a
            // list or a plain class field is shared with the original. Unity's Instantiate copies
            // the serialized data, giving the copy its own.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (var f in Serializer.Fields(original.GetType(), true)) if (!f.IsInitOnly) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml" };
        static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        /// <summary>Folder the assets are read from: the setting UNITY_RESOURCES_PATH, else Resources/ beside the program.</summary>
        public static string Root => Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (_loaded.TryGetValue((path, type), out var cached) && cached != null) return cached;
            return _loaded[(path, type)] = LoadNew(path, type);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(x => x != null).Distinct().ToArray();
        }
        /// <summary>
        /// Nothing is unloaded in this stub; the operation it returns is already complete. In Unity
        /// this call frees unused assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// This stub's body is empty, so the asset stays cached and the next Load returns the same
        /// object. Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        static string FindFile(string path, params string[] extensions)
        {
            var baseName = Path.Combine(Root, path);
            return extensions.Select(e => baseName + e).FirstOrDefault(File.Exists);
        }

        static Object LoadNew(string path, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                var prefab = FindFile(path, ".prefab");
                if (prefab != null)
                {
                    var go = Serializer.BuildPrefab(path, File.ReadAllText(prefab));
                    return type == typeof(GameObject) || type == typeof(Object) ? go : (Object)go.GetComponent(type);
                }
                if (type != typeof(Object)) return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                var asset = FindFile(path, ".asset");
                if (asset != null)
                {
                    var d = JObject.Parse(File.ReadAllText(asset));
                    var so = ScriptableObject.CreateInstance(Serializer.FindType((string)d["type"]) ?? type);
                    so.name = Path.GetFileName(path);
                    if (d["fields"] is JObject fields) Serializer.SetFields(so, fields);
                    return so;
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                var file = FindFile(path, TextExtensions);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            // Art (sprites, textures, materials, fonts, ...) is a blank placeholder; a texture is a 2D one.
            var art = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
            art.name = Path.GetFileName(path);
            return art;
        }
    }
}
