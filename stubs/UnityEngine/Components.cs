// Stand-ins for the engine's built-in components and assets: they hold what the scripts set and give it back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Format and mipmap are ignored here; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; foreach (KeyValuePair<string, Color> c in source.colors) colors[c.Key] = c.Value; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public int renderQueue { get; set; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetFloat(string name, float value) { }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here, whatever it holds; Unity gives the clip's real length.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }
    public class BoxCollider2D : Collider { public Vector2 size = Vector2.one; }

    public class Renderer : Component
    {
        Material mat;
        public bool enabled = true;
        public Material material { get { if (mat == null) mat = new Material { name = name }; return mat; } set { mat = value; } }
        /// <summary>
        /// sharedMaterial and material are one object here; Unity's material getter gives the
        /// renderer its own copy of the shared one.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { mat = value; } }
        /// <summary>
        /// Only the first material is kept and given back here; Unity keeps one per submesh.
        /// </summary>
        public Material[] materials { get { return new Material[] { material }; } set { if (value != null && value.Length > 0) mat = value[0]; } }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class TrailRenderer : Renderer { public float time = 1f; public void Clear() { } }
    public class LineRenderer : Renderer { }

    public class Rigidbody : Component { public bool isKinematic; public Vector3 velocity; }
    public class Rigidbody2D : Component { public bool isKinematic; public Vector2 velocity; }

    public class ParticleSystem : Component
    {
        bool playing;
        float playedAt;
        public float startSize = 1f;
        public float startLifetime = 1f;
        public float duration = 1f;
        public bool loop;
        public bool playOnAwake;
        public bool isPlaying { get { return playing && (loop || Time.time - playedAt < duration + startLifetime); } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) {
            playing = true; playedAt = Time.time;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) { p.playing = true; p.playedAt = Time.time; }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) {
            playing = false;
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.playing = false;
        }
        public void Pause() { playing = false; }
        public void Clear() { }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        public float time { get { return clip == null || !playing ? 0f : loop ? (Time.time - startedAt) % clip.length : Math.Min(clip.length, Time.time - startedAt); } set { startedAt = Time.time - value; } }
        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { playing = true; startedAt = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = false; }
        /// <summary>
        /// Pause is the same as Stop here, so the next Play starts from zero; Unity keeps the
        /// position.
        /// </summary>
        public void Pause() { playing = false; }
        /// <summary>
        /// Nothing is played or tracked here, so isPlaying is unaffected.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        public float speed = 1f;
        public void Play(string state) { Play(state, 0); }
        public void Play(string state, int layer) { states[layer] = state; }
        public void Play(string state, int layer, float normalizedTime) { Play(state, layer); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        /// <summary>
        /// The trigger stays set here until overwritten; Unity clears it once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object { public float length = 1f; }

    public class Animation : Behaviour
    {
        string current;
        float startedAt;
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool Play() { return Play(clip != null ? clip.name : "default"); }
        public bool Play(string name) { current = name; startedAt = Time.time; return true; }
        public void Stop() { current = null; }
        /// <summary>
        /// Play counts as lasting one second here, whatever the clip's length; Unity uses the clip.
        /// </summary>
        public bool isPlaying { get { return current != null && (wrapMode == WrapMode.Loop || Time.time - startedAt < 1f); } }
    }

    /// <summary>Maps screen points to world points in a fixed way: the screen's height spans twice orthographicSize.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 1f;
        public float depth;
        public Rect rect = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Falls back to any camera when none has the MainCamera tag; Unity gives null then.
        /// </summary>
        public static Camera main { get { foreach (Camera c in FindObjectsOfType<Camera>()) if (c.tag == "MainCamera") return c; return FindObjectOfType<Camera>(); } }
        public static Camera current { get { return main; } }
        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 local = new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
            return transform.TransformPoint(local);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) {
            Vector3 local = transform.InverseTransformPoint(w);
            return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
    }

    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; }
    public class RectTransform : Transform { }
    public class CanvasRenderer : Component { }
}
