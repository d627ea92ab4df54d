// The game's side, played by the host: native assets, bodies and hits.
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

internal static class Host
{
    /// <summary>
    /// Used by both the skin material's _MainTex and the native item's sprite; tests compare
    /// frosted results against it.
    /// </summary>
    internal static Texture2D Icon;
    internal static GameObject Worm;

    // Icon pixels: a gold boss outline, a blue, a half-clear grey and a clear one.
    internal static void Load()
    {
        Icon = new Texture2D(2, 2);
        Icon.SetPixels32(new[] { new Color32(200, 150, 40, 255), new Color32(60, 120, 200, 255), new Color32(128, 128, 128, 128), new Color32() });
        Material skin = new Material { name = "matWorm" };
        skin.SetTexture("_MainTex", Icon);
        skin.SetColor("_Color", new Color(1f, .5f, .25f, .5f));
        Worm = new GameObject();
        Worm.AddComponent<Renderer>().sharedMaterials = new[] { skin };
        Worm.AddComponent<ParticleSystemRenderer>().sharedMaterials = new[] { skin };
        // Stored under the same key as the AssetReference below, so the CharacterModel's material
        // resolves only through Addressables.
        Addressables.assets["matWorm"] = skin;
        // Only the address is set, which leaves defaultMaterial null on the native prefab; a test
        // checks it is still null after the clone is frosted.
        Worm.AddComponent<CharacterModel>().baseRendererInfos = new[] { new CharacterModel.RendererInfo { defaultMaterialAddress = new AssetReference("matWorm") } };
        Worm.AddComponent<ItemDisplay>().rendererInfos = new[] { new CharacterModel.RendererInfo { defaultMaterial = skin } };
        Worm.AddComponent<Light>();
        // The module is a struct that writes through to the system, so setting fields on this
        // local copy still takes effect.
        ParticleSystem.ColorOverLifetimeModule overLifetime = Worm.AddComponent<ParticleSystem>().colorOverLifetime;
        overLifetime.enabled = true;
        overLifetime.color = new Gradient { alphaKeys = new[] { new GradientAlphaKey(.5f, 0f) } };
        Addressables.assets["RoR2/Base/ElectricWorm/ElectricWormBody.prefab"] = Worm;
        ItemDef perforator = ScriptableObject.CreateInstance<ItemDef>();
        // A normalised pivot of (.5, .25) on the 2 by 2 rect becomes (1, .5) in pixels.
        perforator.pickupIconSprite = Sprite.Create(Icon, new Rect(0f, 0f, 2f, 2f), new Vector2(.5f, .25f), 100f);
        perforator.pickupModelPrefab = Worm;
        Addressables.assets["RoR2/Base/FireballsOnHit/FireballsOnHit.asset"] = perforator;
    }

    /// <summary>
    /// Every part sits on one object, so GetComponent from any of them finds the rest; health is
    /// the only value set.
    /// </summary>
    internal static CharacterBody Body(float health)
    {
        GameObject gameObject = new GameObject();
        CharacterBody body = gameObject.AddComponent<CharacterBody>();
        body.inventory = gameObject.AddComponent<Inventory>();
        body.mainHurtBox = gameObject.AddComponent<HurtBox>();
        gameObject.AddComponent<HealthComponent>().health = health;
        gameObject.AddComponent<SetStateOnHurt>();
        return body;
    }

    /// <summary>
    /// Every hit is a crit, and target must carry a HealthComponent; TakeDamage raises
    /// onServerDamageDealt, which drives the plug-in.
    /// </summary>
    internal static void Hit(GameObject attacker, HurtBox target, float damage, GameObject inflictor = null, ProcChainMask procChainMask = default) =>
        target.GetComponent<HealthComponent>().TakeDamage(
            new DamageInfo { attacker = attacker, inflictor = inflictor, damage = damage, crit = true, procChainMask = procChainMask });
}
