/*
 * Makes ice-tinted copies of game textures, sprites, materials and prefabs, and caches each result
 * by its source so repeated requests return the same object. FrostTexture reads a texture's pixels
 * through a temporary render texture and remaps each pixel according to its mode. FrostMaterial
 * copies a material, passes a fixed set of texture slots through FrostTexture and recolors its
 * tint properties. FrostWormMaterial layers extra settings on top of a FrostMaterial copy.
 * FrostModel walks a hierarchy and applies these to renderers, CharacterModel and ItemDisplay
 * renderer infos, lights and particles. The caches are static and nothing here clears them.
 */
using R2API;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace StormChilledWorms;

internal static class Visuals
{
    /// <summary>
    /// Used as a multiplier in FrostMaterial and assigned directly to worm tints, lights and
    /// particles.
    /// </summary>
    internal static readonly Color Ice = new Color(0.78f, 0.92f, 1f);

    /// <summary>
    /// Each texture mode has its own cache because one source gives a different output per mode.
    /// </summary>
    private static readonly Dictionary<Texture, Texture2D> textures = new Dictionary<Texture, Texture2D>();
    private static readonly Dictionary<Texture, Texture2D> iconTextures = new Dictionary<Texture, Texture2D>();
    private static readonly Dictionary<Texture, Texture2D> wormTextures = new Dictionary<Texture, Texture2D>();
    private static readonly Dictionary<Texture, Texture2D> snowTextures = new Dictionary<Texture, Texture2D>();
    private static readonly Dictionary<Material, Material> materials = new Dictionary<Material, Material>();
    private static readonly Dictionary<Material, Material> wormMaterials = new Dictionary<Material, Material>();

    /// <summary>
    /// Blocks until the asset loads and throws rather than returning null.
    /// </summary>
    internal static T Load<T>(object key) where T : UnityEngine.Object
    {
        T asset = Addressables.LoadAssetAsync<T>(key).WaitForCompletion();
        if (!asset) throw new InvalidOperationException("Missing native asset: " + key);
        return asset;
    }

    internal static Texture2D FrostTexture(Texture source, bool preserveBossOutline = false, bool wormAlbedo = false,
        bool neutralSnow = false)
    {
        if (!source) return null;
        // preserveBossOutline picks the cache first, then neutralSnow, then wormAlbedo. In the
        // pixel loop, preserveBossOutline only adds the skip, and the other pixels get the default
        // tint unless another flag is also set.
        Dictionary<Texture, Texture2D> cache = preserveBossOutline ? iconTextures : neutralSnow ? snowTextures : wormAlbedo
            ? wormTextures : textures;
        if (cache.TryGetValue(source, out Texture2D cached)) return cached;
        // With no graphics device, the source is returned uncached, or null if it isn't a
        // Texture2D.
        if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
            return source as Texture2D;
        // Blitting into a temporary render texture lets ReadPixels read sources that are not
        // CPU-readable. The finally block restores the active target and releases the temporary.
        RenderTexture previous = RenderTexture.active;
        RenderTexture temp = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32,
            RenderTextureReadWrite.sRGB);
        Texture2D output = null;
        try
        {
            Graphics.Blit(source, temp);
            RenderTexture.active = temp;
            output = new Texture2D(source.width, source.height, TextureFormat.RGBA32, true, false)
            { name = "Glacial_" + source.name, filterMode = source.filterMode, wrapMode = source.wrapMode };
            output.ReadPixels(new Rect(0f, 0f, source.width, source.height), 0, 0);
            Color32[] pixels = output.GetPixels32();
            for (int i = 0; i < pixels.Length; i++)
            {
                Color32 c = pixels[i];
                // Keeps pixels where red and green are close to each other and both exceed blue by
                // more than 12: (200,180,100) gives 180-100=80, 200>117 and 180>130, so it stays
                // unchanged.
                if (preserveBossOutline && Mathf.Min(c.r, c.g) - c.b > 12 && c.r > c.g * .65f && c.g > c.r * .65f)
                    continue;
                // The brightest channel with a 0.72 gamma: a maximum of 128 gives about 0.61, and
                // the default branch turns that into about (0.57, 0.60, 0.61).
                float lum = Mathf.Pow(Mathf.Max(c.r, Mathf.Max(c.g, c.b)) / 255f, 0.72f);
                if (neutralSnow)
                {
                    // This uses the raw maximum, without the gamma, as a grey level.
                    float p = Mathf.Max(c.r, Mathf.Max(c.g, c.b)) / 255f;
                    pixels[i] = new Color(p, p, p, c.a / 255f);
                }
                else if (wormAlbedo)
                {
                    Color brightIce = Color.Lerp(new Color(0.38f, 0.55f, 0.64f), new Color(0.94f, 0.98f, 1f), lum);
                    brightIce.a = c.a / 255f;
                    pixels[i] = brightIce;
                }
                else pixels[i] = new Color(lum * (.82f + .18f * lum), lum * (.94f + .06f * lum), lum, c.a / 255f);
            }
            output.SetPixels32(pixels);
            // Regenerates mipmaps and keeps the texture readable.
            output.Apply(true, false);
            cache.Add(source, output);
            return output;
        }
        catch
        {
            // A partly built texture is destroyed and never cached, so a later call tries again.
            if (output) UnityEngine.Object.Destroy(output);
            throw;
        }
        finally
        {
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(temp);
        }
    }

    internal static Sprite FrostIcon(Sprite source)
    {
        if (!source) throw new InvalidOperationException("Native Perforator icon missing.");
        Texture2D frost = FrostTexture(source.texture, true);
        // Sprite.Create takes a pivot normalized to the rect, so a pivot of (64,64) in a 128-pixel
        // rect becomes (0.5,0.5).
        Sprite sprite = Sprite.Create(frost, source.rect,
            new Vector2(source.pivot.x / source.rect.width, source.pivot.y / source.rect.height), source.pixelsPerUnit);
        sprite.name = "Glacial_" + source.name;
        return sprite;
    }

    internal static Material FrostMaterial(Material source)
    {
        if (!source) return null;
        // Names with the prefix are taken as already frosted and returned unchanged, which stops
        // them from being frosted twice.
        if (source.name.StartsWith("Glacial_", StringComparison.Ordinal)) return source;
        if (materials.TryGetValue(source, out Material frost)) return frost;

        frost = new Material(source)
        {
            name = "Glacial_" + source.name
        };
        foreach (string property in new[] { "_MainTex", "_EmTex", "_EmissionMap", "_RemapTex" })
        {
            // Only these four texture slots are remapped; any other texture is kept as it is.
            if (frost.HasProperty(property) && frost.GetTexture(property))
                frost.SetTexture(property, FrostTexture(frost.GetTexture(property)));
        }
        foreach (string property in new[] { "_Color", "_TintColor", "_EmColor", "_EmissionColor" })
        {
            if (!frost.HasProperty(property)) continue;
            Color c = frost.GetColor(property);
            float luminance = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
            // The brightest channel scales Ice, and alpha is kept: (1,0.2,0.2,a) becomes
            // (0.78,0.92,1,a).
            frost.SetColor(property, new Color(Ice.r * luminance, Ice.g * luminance, luminance, c.a));
        }
        materials.Add(source, frost);
        return frost;
    }

    private static Material FrostWormMaterial(Material source)
    {
        if (!source) return null;
        if (source.name.StartsWith("GlacialWorm_", StringComparison.Ordinal)) return source;
        if (wormMaterials.TryGetValue(source, out Material frost)) return frost;

        // Copies the cached general frost material, so the edits below leave that material as it
        // is.
        frost = new Material(FrostMaterial(source)) { name = "GlacialWorm_" + source.name };
        if (source.HasProperty("_MainTex") && source.GetTexture("_MainTex"))
            frost.SetTexture("_MainTex", FrostTexture(source.GetTexture("_MainTex"), false, true));
        if (source.HasProperty("_FlowHeightRamp") && source.GetTexture("_FlowHeightRamp"))
            frost.SetTexture("_FlowHeightRamp", FrostTexture(source.GetTexture("_FlowHeightRamp")));
        if (frost.HasProperty("_FlowEmissionStrength")) frost.SetFloat("_FlowEmissionStrength", 2.2f);
        if (frost.HasProperty("_FlowDiffuseStrength")) frost.SetFloat("_FlowDiffuseStrength", 0.50f);
        if (frost.HasProperty("_Color")) frost.SetColor("_Color", Color.white);
        if (frost.HasProperty("_SpecularTint")) frost.SetColor("_SpecularTint", Ice);
        if (frost.HasProperty("_RimTint")) frost.SetColor("_RimTint", Ice);
        if (frost.HasProperty("_EmColor")) frost.SetColor("_EmColor", new Color(.72f, .93f, 1f));
        if (frost.HasProperty("_EmPower"))
            frost.SetFloat("_EmPower", Mathf.Min(frost.GetFloat("_EmPower"), 1.4f));
        if (frost.HasProperty("_Smoothness")) frost.SetFloat("_Smoothness", 0.65f);
        if (frost.HasProperty("_SpecularStrength")) frost.SetFloat("_SpecularStrength", 0.25f);
        wormMaterials.Add(source, frost);
        return frost;
    }

    internal static GameObject FrostPrefab(GameObject source, string name)
    {
        if (!source) throw new InvalidOperationException("Native model missing: " + name);
        GameObject clone = PrefabAPI.InstantiateClone(source, name, false);
        FrostModel(clone);
        return clone;
    }

    internal static void FrostModel(GameObject root, bool wormBody = false)
    {
        // Edits components in place, including inactive children. Worm materials apply only when
        // wormBody is set and the renderer isn't a particle renderer.
        foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(true))
        {
            // The sharedMaterials getter returns a copy, so the array is edited and then
            // reassigned.
            Material[] mats = renderer.sharedMaterials;
            for (int i = 0; i < mats.Length; i++)
                mats[i] = wormBody && renderer is not ParticleSystemRenderer ? FrostWormMaterial(mats[i])
                    : FrostMaterial(mats[i]);
            renderer.sharedMaterials = mats;
        }
        foreach (CharacterModel model in root.GetComponentsInChildren<CharacterModel>(true))
        {
            if (model.baseRendererInfos == null) continue;
            // The array is cloned, edited and reassigned instead of being changed where it stands.
            CharacterModel.RendererInfo[] infos = model.baseRendererInfos.Clone() as CharacterModel.RendererInfo[];
            for (int i = 0; i < infos.Length; i++)
            {
                Material material = infos[i].defaultMaterial;
                // With no direct material, the material is loaded synchronously from its address,
                // and Load throws if that fails.
                if (!material && infos[i].defaultMaterialAddress != null &&
                    infos[i].defaultMaterialAddress.RuntimeKeyIsValid())
                    material = Load<Material>(infos[i].defaultMaterialAddress.RuntimeKey);
                infos[i].defaultMaterial = wormBody && infos[i].renderer is not ParticleSystemRenderer
                    ? FrostWormMaterial(material) : FrostMaterial(material);
                // Cleared so the entry carries only the frosted material set above.
                infos[i].defaultMaterialAddress = null;
            }
            model.baseRendererInfos = infos;
            model.forceUpdate = true;
        }
        foreach (ItemDisplay display in root.GetComponentsInChildren<ItemDisplay>(true))
        {
            if (display.rendererInfos == null) continue;
            CharacterModel.RendererInfo[] infos = display.rendererInfos.Clone() as CharacterModel.RendererInfo[];
            for (int i = 0; i < infos.Length; i++)
            {
                Material material = infos[i].defaultMaterial;
                if (!material && infos[i].defaultMaterialAddress != null &&
                    infos[i].defaultMaterialAddress.RuntimeKeyIsValid())
                    material = Load<Material>(infos[i].defaultMaterialAddress.RuntimeKey);
                // Item displays always get the general frost material, whatever wormBody is.
                infos[i].defaultMaterial = FrostMaterial(material);
                infos[i].defaultMaterialAddress = null;
            }
            display.rendererInfos = infos;
            display.canBeEliteRecolored = false;
        }
        foreach (Light light in root.GetComponentsInChildren<Light>(true)) light.color = Ice;
        foreach (ParticleSystem particles in root.GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule main = particles.main;
            main.startColor = Ice;
            ParticleSystem.ColorOverLifetimeModule overLifetime = particles.colorOverLifetime;
            // Systems without an enabled color-over-lifetime module get only the start color
            // change.
            if (!overLifetime.enabled) continue;
            Gradient gradient = new Gradient();
            // An existing gradient keeps its alpha keys; otherwise the fade runs from 1 to 0. The
            // color keys are always replaced with a run from Ice to white.
            GradientAlphaKey[] alpha = overLifetime.color.gradient != null
                ? overLifetime.color.gradient.alphaKeys
                : new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) };
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Ice, 0f), new GradientColorKey(Color.white, 1f) },
                alpha);
            overLifetime.color = gradient;
        }
    }
}
