// Stand-in for the Unity engine: Debug, Application, PlayerPrefs, Screen, Input, attributes, assets,
// plain rendering and physics objects, and SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every message logged, for the host to read; the host may also echo them.</summary>
        public static event Action<string, string, LogType> logMessageReceived;
        public static bool isDebugBuild => true;
        static void Emit(object m, LogType t) { var s = m?.ToString() ?? "Null"; logMessageReceived?.Invoke(s, t == LogType.Exception ? Environment.StackTrace : "", t); }
        public static void Log(object message) => Emit(message, LogType.Log);
        public static void Log(object message, Object context) => Emit(message, LogType.Log);
        public static void LogFormat(string format, params object[] args) => Emit(string.Format(format, args), LogType.Log);
        public static void LogWarning(object message) => Emit(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Emit(message, LogType.Warning);
        public static void LogWarningFormat(string format, params object[] args) => Emit(string.Format(format, args), LogType.Warning);
        public static void LogError(object message) => Emit(message, LogType.Error);
        public static void LogError(object message, Object context) => Emit(message, LogType.Error);
        public static void LogErrorFormat(string format, params object[] args) => Emit(string.Format(format, args), LogType.Error);
        public static void LogException(Exception e) => Emit(e, LogType.Exception);
        public static void LogException(Exception e, Object context) => Emit(e, LogType.Exception);
        public static void Assert(bool condition, string message = null) { if (!condition) Emit(message ?? "Assertion failed", LogType.Assert); }
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Japanese = 22, Korean = 23, Chinese = 6, Unknown = 43 }

    public static class Application
    {
        static string Setting(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            var path = string.IsNullOrEmpty(v) ? fallback : v;
            Directory.CreateDirectory(path);
            return path;
        }
        /// <summary>The setting GOLF_PERSISTENT_DATA, else PersistentData/ beside the program.</summary>
        public static string persistentDataPath => Setting("GOLF_PERSISTENT_DATA", Path.Combine(AppContext.BaseDirectory, "PersistentData"));
        /// <summary>The setting GOLF_STREAMING_ASSETS, else StreamingAssets/ beside the program.</summary>
        public static string streamingAssetsPath => Setting("GOLF_STREAMING_ASSETS", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        public static string dataPath => AppContext.BaseDirectory;
        public static string temporaryCachePath => Path.GetTempPath();
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static string version => "1.0";
        public static string productName => "Golf";
        public static string companyName => "";
        public static string identifier => "";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>The setting GOLF_OFFLINE=1 makes the machine look offline.</summary>
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("GOLF_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Action quitting;
        public static event Action<string, string, LogType> logMessageReceived { add => Debug.logMessageReceived += value; remove => Debug.logMessageReceived -= value; }
        public static bool QuitRequested { get; private set; }
        /// <summary>URLs the app asked to open (a host has no browser).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void Quit() { QuitRequested = true; quitting?.Invoke(); }
        /// <summary>
        /// The exit code is ignored.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        public static void OpenURL(string url) => OpenedUrls.Add(url);
    }

    /// <summary>Kept in a JSON file (the setting GOLF_PLAYER_PREFS, else PlayerPrefs.json in persistentDataPath), written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string FilePath => Environment.GetEnvironmentVariable("GOLF_PLAYER_PREFS") ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (_prefs != null) return _prefs;
                var file = FilePath;
                _prefs = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)))
                        _prefs[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (float)d : kv.Value;
                return _prefs;
            }
        }
        /// <summary>Forgets what is in memory, so the next read comes from the file (a new run).</summary>
        public static void Reload() => _prefs = null;
        static void Set(string key, object value) { Prefs[key] = value; Save(); }
        public static void Save()
        {
            var file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(Prefs));
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here; in Unity Screen.width and height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, E = 101, S = 115, W = 119 }

    /// <summary>No keyboard or mouse: the host may set what is pressed for one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        /// <summary>
        /// This checks the same set as GetKey, so a key stays "down" every frame until the host
        /// removes it. In Unity, GetKeyDown is true only on the frame of the press.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKey(KeyCode key) => KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
        public static bool GetMouseButton(int button) => MouseButtonsDown.Contains(button);
        public static int touchCount => 0;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ExecuteAlways : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    // ---- assets ----
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) { var so = (ScriptableObject)Activator.CreateInstance(type, true); so.name = type.Name; return so; }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    /// <summary>Holds what is set on it.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; mainTexture = source?.mainTexture; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>The "_MainTex" texture.</summary>
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => _values.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; else _values[name] = value; }
        public Texture GetTexture(string name) => name == "_MainTex" ? mainTexture : _values.TryGetValue(name, out var v) ? (Texture)v : null;
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        /// <summary>
        /// True only for names set on this material; Unity asks the shader.
        /// </summary>
        public bool HasProperty(string name) => _values.ContainsKey(name);
    }

    public class Font : Object { }
    public class AudioClip : Object { }
    public class Mesh : Object { }
    public class RuntimeAnimatorController : Object { }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));
        /// <summary>
        /// pixelsPerUnit is ignored, so bounds come out in pixels; Unity divides by it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
    }

    // ---- rendering: plain components that hold what is set on them ----
    public class Renderer : Component
    {
        Material[] _materials = { new Material() };
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Reading material gives the renderer's own instance unchanged. Unity copies it for this
        /// renderer on first read, but here a change reaches whatever else holds the same material.
        /// </summary>
        public Material material { get => _materials.Length > 0 ? _materials[0] : null; set => _materials = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => _materials; set => _materials = value; }
        public Material[] sharedMaterials { get => _materials; set => _materials = value; }
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
        public int GetPositions(Vector3[] positions) { Array.Copy(_positions, positions, Math.Min(positions.Length, _positions.Length)); return _positions.Length; }
    }
    public class TrailRenderer : Renderer { public float time { get; set; } public void Clear() { } }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A pinhole camera: projects with its transform and field of view onto the Screen's size.</summary>
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture?.width ?? Screen.width;
        public int pixelHeight => targetTexture?.height ?? Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        /// <summary>
        /// Always perspective; orthographic is not used.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = transform.InverseTransformPoint(p);
            float f = pixelHeight / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            if (Mathf.Abs(v.z) < 1e-6f) v.z = 1e-6f;
            return new Vector3(pixelWidth / 2f + v.x * f / v.z, pixelHeight / 2f + v.y * f / v.z, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float f = pixelHeight / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return transform.TransformPoint(new Vector3((s.x - pixelWidth / 2f) * s.z / f, (s.y - pixelHeight / 2f) * s.z / f, s.z));
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
        public void Render() { }
    }

    public class Light : Behaviour { public float intensity { get; set; } = 1f; public Color color { get; set; } = Color.white; }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }
    /// <summary>Evaluates by linear interpolation between its keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public Keyframe this[int index] => keys[index];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public static AnimationCurve Linear(float ts, float vs, float te, float ve) => new AnimationCurve(new Keyframe(ts, vs), new Keyframe(te, ve));
        /// <summary>
        /// Same straight line as Linear here; Unity's curve eases in and out.
        /// </summary>
        public static AnimationCurve EaseInOut(float ts, float vs, float te, float ve) => new AnimationCurve(new Keyframe(ts, vs), new Keyframe(te, ve));
        public int AddKey(float time, float value) { var l = keys.ToList(); l.Add(new Keyframe(time, value)); keys = l.OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>Holds parameters and triggers set on it; plays nothing.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetTrigger(string name) => _params[name] = true;
        public void ResetTrigger(string name) => _params.Remove(name);
        public void SetBool(string name, bool value) => _params[name] = value;
        public bool GetBool(string name) => _params.TryGetValue(name, out var v) && (bool)v;
        public void SetFloat(string name, float value) => _params[name] = value;
        public float GetFloat(string name) => _params.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetInteger(string name, int value) => _params[name] = value;
        public int GetInteger(string name) => _params.TryGetValue(name, out var v) ? (int)v : 0;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => _params["__state"] = stateName;
        public void Rebind() => _params.Clear();
    }

    // ---- physics: colliders hold their shape; a ray is answered against box colliders ----
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Vector2 textureCoord { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.GetComponent<Rigidbody>();
    }
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int GetMask(params string[] layerNames) => -1;
        public static int NameToLayer(string layerName) => 0;
    }
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>Hit against the box in the collider's space; the texture coordinate is taken over the box's x-z extent.</summary>
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            var o = transform.InverseTransformPoint(ray.origin) - center;
            var d = transform.InverseTransformDirection(ray.direction);
            var s = transform.lossyScale;
            d = new Vector3(s.x == 0 ? d.x : d.x / s.x, s.y == 0 ? d.y : d.y / s.y, s.z == 0 ? d.z : d.z / s.z);
            var e = size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < -e[i] || o[i] > e[i]) return false; continue; }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            if (tmax < Mathf.Max(tmin, 0f)) return false;
            float t = Mathf.Max(tmin, 0f);
            var local = o + d * t;
            var world = transform.TransformPoint(local + center);
            float dist = Vector3.Distance(ray.origin, world);
            if (dist > maxDistance) return false;
            // The normal is always the box's up axis, not the face that was hit as in Unity.
            hit = new RaycastHit { point = world, distance = dist, collider = this, normal = transform.up,
                textureCoord = new Vector2((local.x + e.x) / size.x, (local.z + e.z) / size.z) };
            return true;
        }
    }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } }
    public class MeshCollider : Collider { }
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public void AddForce(Vector3 force) { }
    }
    public class Collision { public Collider collider { get; set; } public GameObject gameObject => collider?.gameObject; public Transform transform => collider?.transform; }

    public static class Physics
    {
        /// <summary>
        /// layerMask is ignored, so every enabled collider is tested; Unity skips colliders outside
        /// the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.Raycast(ray, out var h, maxDistance) && h.distance < best) { best = h.distance; hitInfo = h; }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Object.FindObjectsOfType<Collider>().Select(c => c.enabled && c.Raycast(ray, out var h, maxDistance) ? h : default).Where(h => h.collider != null).ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => GameObject.SceneObjects().Where(g => g.transform.parent == null).ToArray();
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>Scenes are names: loading one makes it the active scene and destroys what wasn't kept with DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        static Scene _active = new Scene { name = "MainNew" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => _active;
        public static void SetActiveSceneName(string name) => _active = new Scene { name = name };
        /// <summary>
        /// Loading is immediate here, so the old scene's objects are gone when the call returns;
        /// Unity finishes a LoadScene on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Activate(sceneName, mode);
        /// <summary>
        /// The name is "Scene" plus the index rather than the build settings' name, and buildIndex
        /// stays 0.
        /// </summary>
        public static void LoadScene(int index) => Activate("Scene" + index, LoadSceneMode.Single);

        /// <summary>Loads over the following frames (progress stops at 0.9 until activation is allowed), then activates.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            IEnumerator<object> Load()
            {
                for (int i = 1; i <= 9; i++) { op.progress = i / 10f; yield return null; }
                while (!op.allowSceneActivation) yield return null;
                Activate(sceneName, mode);
                op.Complete();
            }
            var runner = new GameObject("SceneLoader").AddComponent<SceneLoadRunner>();
            Object.DontDestroyOnLoad(runner.gameObject);
            runner.StartCoroutine(Load());
            return op;
        }

        static void Activate(string name, LoadSceneMode mode)
        {
            var old = _active;
            if (mode == LoadSceneMode.Single)
                foreach (var g in GameObject.SceneObjects().Where(g => g.transform.parent == null && !g._dontDestroy)) g.DestroyNow();
            _active = new Scene { name = name };
            sceneLoaded?.Invoke(_active, mode);
            activeSceneChanged?.Invoke(old, _active);
        }
        class SceneLoadRunner : MonoBehaviour { }
    }
}
