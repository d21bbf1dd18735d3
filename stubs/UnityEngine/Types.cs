// Stand-in for the Unity engine's value types, assets, renderers, audio, attributes and events: only what src/ and the example call.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Math.Clamp(t, 0f, 1f); return a + (b - a) * t; }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public struct Bounds
    {
        public Vector3 size;
        /// <summary>
        /// The center argument is dropped, so these bounds hold only a size. Unity's Bounds keeps
        /// the center as well.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size) { this.size = size; }
    }

    /// <summary>A blank placeholder image: one unit square.</summary>
    public class Sprite : Object
    {
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(1, 1, 0)); } }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    /// <summary>A blank placeholder sound, one second long.</summary>
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField] public bool overrideSorting { get; set; }
    }

    /// <summary>Plays nothing aloud; it keeps what it is playing so the screen can show it.</summary>
    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        bool playing;
        float startTime;
        /// <summary>A sound that does not loop ends after its clip's length.</summary>
        public bool isPlaying { get { return playing && (loop || Time.time < startTime + clip.length); } }
        public void Play() { playing = clip != null; startTime = Time.time; }
        public void Stop() { playing = false; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// These members count up from zero, unlike Unity's KeyCode, where Return is 13 and A is
        /// 97, so casts to and from int differ.
        /// </summary>
        None, Return, A, B, F, N, R, S, V, Alpha7, Alpha8, LeftArrow, RightArrow
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        event Action<T0> calls;
        public void AddListener(Action<T0> call) { calls += call; }
        public void Invoke(T0 arg) { if (calls != null) calls(arg); }
    }
}
