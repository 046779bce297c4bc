// Stand-in for Unity's rendering-side components (Camera, Canvas, CanvasGroup, Animator, Renderer, Light) and
// Material/Shader: plain holders of what the scripts set; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>
        /// Renders nothing here, unlike Unity.
        /// </summary>
        public void Render() { }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
        public Canvas rootCanvas { get { Canvas r = this; foreach (var c in GetComponentsInParent<Canvas>(true)) r = c; return r; } }
        /// <summary>
        /// Does nothing here, while Unity recomputes layout and rebuilds every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }

        /// <summary>
        /// Set only once here, at Awake, while Unity keeps driving a root screen-space canvas's
        /// RectTransform to the screen.
        /// </summary>
        void Awake()
        {
            // A root screen-space canvas covers the screen, as Unity drives it.
            if (transform.parent == null && renderMode != RenderMode.WorldSpace && transform is RectTransform rt)
            {
                rt.anchorMin = rt.anchorMax = Vector2.zero;
                rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1f; bool inter = true, blocks = true, ignore;
        public float alpha { get => a; set { a = Mathf.Clamp01(value); } }
        public bool interactable { get => inter; set { if (inter != value) { inter = value; Changed(); } } }
        public bool blocksRaycasts { get => blocks; set { if (blocks != value) { blocks = value; Changed(); } } }
        public bool ignoreParentGroups { get => ignore; set { if (ignore != value) { ignore = value; Changed(); } } }
        void Changed() { if (gameObject != null) Life.Broadcast(gameObject, "OnCanvasGroupChanged"); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly HashSet<int> triggers = new HashSet<int>();
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public string lastPlayed { get; private set; }
        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (var c in name ?? "") h = (h ^ c) * 16777619; return h; }
        }
        T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public int GetInteger(int id) => Get<int>(id);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetBool(int id, bool value) => parameters[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => Get<bool>(id);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        /// <summary>
        /// Nothing here consumes a trigger, so it stays set until ResetTrigger, while in Unity a
        /// transition that fires on it resets it.
        /// </summary>
        public void SetTrigger(int id) => triggers.Add(id);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public bool IsTriggerSet(string name) => triggers.Contains(StringToHash(name));
        /// <summary>
        /// Records only the state name: no state is entered and nothing animates, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => lastPlayed = stateName;
    }

    public class Renderer : Component
    {
        Material[] shared = { new Material((Shader)null) };
        bool instanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity's isVisible means some camera sees the renderer, but here it only checks that the
        /// renderer is enabled and its object is active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => shared; set { shared = value ?? new Material[0]; instanced = false; } }
        public Material material { get { Instance(); return shared.Length > 0 ? shared[0] : null; } set => sharedMaterial = value; }
        public Material[] materials { get { Instance(); return shared; } set => sharedMaterials = value; }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
        }
    }
    public class MeshRenderer : Renderer { }

    public enum LightType { Spot, Directional, Point }
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; } = LightType.Directional;
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Always returns a new shader with that name, while Unity returns null when no such shader
        /// exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Default-Material"; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public void SetColor(string n, Color c) => props[n] = c;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetFloat(string n, float f) => props[n] = f;
        /// <summary>
        /// True only for a property set on this material or copied from its source, while Unity
        /// asks whether the shader declares it.
        /// </summary>
        public bool HasProperty(string n) => props.ContainsKey(n);
        internal override Object CloneAsset() => new Material(this);
    }
}
