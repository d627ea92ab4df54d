// Stand-in for the Unity engine, as far as the plug-in and the example host use it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;
    public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

    /// <summary>
    /// Takes effect at once here; Unity destroys at the end of the frame, so its bool check stays
    /// true until then.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject gameObject) gameObject.SetActive(false);
        obj.destroyed = true;
    }

    // An inactive copy, each component copied member-wise: arrays stay shared with the original.
    internal static GameObject Instantiate(GameObject original, string name)
    {
        // Unity instead gives the clone the original's active state and its own copies of
        // serialized arrays.
        GameObject copy = new GameObject { name = name };
        copy.SetActive(false);
        foreach (Component component in original.components)
        {
            Component clone = (Component)component.MemberwiseClone();
            if (clone is Behaviour behaviour) behaviour.awake = false;
            copy.Attach(clone);
        }
        return copy;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public bool activeSelf { get; private set; } = true;
    public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    /// <summary>
    /// Looks only at this object's components and ignores includeInactive; Unity also searches
    /// children.
    /// </summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>().ToArray();

    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        activeSelf = value;
        foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray()) behaviour.Activate(value);
    }

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        if (activeSelf && component is Behaviour behaviour) behaviour.Activate(true);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    private bool isEnabled = true;
    internal bool awake;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value) return;
            isEnabled = value;
            if (awake && gameObject.activeSelf) Send(value ? "OnEnable" : "OnDisable");
        }
    }

    // Awake once, when first active; OnEnable and OnDisable while enabled.
    internal void Activate(bool active)
    {
        if (active && !awake)
        {
            awake = true;
            Send("Awake");
        }
        if (isEnabled) Send(active ? "OnEnable" : "OnDisable");
    }

    /// <summary>
    /// Finds only non-public methods, so a public Awake or OnEnable is never called; Unity calls
    /// them whatever their access.
    /// </summary>
    private void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
}

public class MonoBehaviour : Behaviour { }

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

/// <summary>
/// A settable field here; in Unity fixedTime is read-only and advanced by the engine.
/// </summary>
public static class Time { public static float fixedTime; }

public static class Mathf
{
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
}

public struct Color(float r, float g, float b, float a = 1f)
{
    public float r = r, g = g, b = b, a = a;
    public static Color white => new Color(1f, 1f, 1f);
    /// <summary>
    /// t is not clamped here; Unity's Color.Lerp clamps it to 0..1.
    /// </summary>
    public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
    private static byte Byte(float value) => (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
}

public struct Color32(byte r, byte g, byte b, byte a)
{
    public byte r = r, g = g, b = b, a = a;
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
}

public struct Vector3 { public float x, y, z; }

public struct Rect(float x, float y, float width, float height)
{
    public float x = x, y = y, width = width, height = height;
}

public enum FilterMode { Point }
public enum TextureWrapMode { Repeat }
public enum TextureFormat { RGBA32 }
public enum RenderTextureFormat { ARGB32 }
public enum RenderTextureReadWrite { sRGB }

public class Texture : Object
{
    public int width, height;
    public FilterMode filterMode;
    public TextureWrapMode wrapMode;
    internal Color32[] pixels;
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true, bool linear = false) =>
        (this.width, this.height, pixels) = (width, height, new Color32[width * height]);
    public Color32[] GetPixels32() => (Color32[])pixels.Clone();
    public void SetPixels32(Color32[] colors) => colors.CopyTo(pixels, 0);
    /// <summary>
    /// Ignores the source rectangle and the offsets, copying the whole active texture.
    /// </summary>
    public void ReadPixels(Rect source, int destX, int destY) => RenderTexture.active.pixels.CopyTo(pixels, 0);
    /// <summary>
    /// Does nothing, so makeNoLongerReadable never makes later reads fail as it does in Unity.
    /// </summary>
    public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
}

public class RenderTexture : Texture
{
    public static RenderTexture active;
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
        new RenderTexture { width = width, height = height, pixels = new Color32[width * height] };
    public static void ReleaseTemporary(RenderTexture temp) => Destroy(temp);
}

public static class Graphics
{
    /// <summary>
    /// Copies pixels one for one, without Unity's scaling or shader pass.
    /// </summary>
    public static void Blit(Texture source, RenderTexture dest) => source.pixels.CopyTo(dest.pixels, 0);
}

public static class SystemInfo
{
    public static Rendering.GraphicsDeviceType graphicsDeviceType = Rendering.GraphicsDeviceType.Vulkan;
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    public Vector2 pivot;
    public float pixelsPerUnit;

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
    {
        texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit
    };
}

public class Material : Object
{
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
    public Material() { }
    public Material(Material source) => (name, properties) = (source.name, new Dictionary<string, object>(source.properties));
    public bool HasProperty(string property) => properties.ContainsKey(property);
    public Texture GetTexture(string property) => properties[property] as Texture;
    public void SetTexture(string property, Texture value) => properties[property] = value;
    public Color GetColor(string property) => (Color)properties[property];
    public void SetColor(string property, Color value) => properties[property] = value;
    public float GetFloat(string property) => (float)properties[property];
    public void SetFloat(string property, float value) => properties[property] = value;
}

public class Renderer : Component
{
    private Material[] materials;
    // Hands out a copy, as the engine does.
    public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = value; }
}

public class ParticleSystemRenderer : Renderer { }

public class Light : Behaviour { public Color color; }

// Its modules are structs writing through to it.
public class ParticleSystem : Component
{
    private Color start;
    private bool fades;
    private MinMaxGradient fade;
    public MainModule main => new MainModule { system = this };
    public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { system = this };

    public struct MainModule
    {
        internal ParticleSystem system;
        public Color startColor { get => system.start; set => system.start = value; }
    }

    public struct ColorOverLifetimeModule
    {
        internal ParticleSystem system;
        public bool enabled { get => system.fades; set => system.fades = value; }
        public MinMaxGradient color { get => system.fade; set => system.fade = value; }
    }

    public struct MinMaxGradient
    {
        public Gradient gradient;
        public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
    }
}

public class Gradient
{
    public GradientColorKey[] colorKeys;
    public GradientAlphaKey[] alphaKeys;
    public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) => (this.colorKeys, this.alphaKeys) = (colorKeys, alphaKeys);
}

public struct GradientColorKey(Color color, float time)
{
    public Color color = color;
    public float time = time;
}

public struct GradientAlphaKey(float alpha, float time)
{
    public float alpha = alpha, time = time;
}
