/*
 * xUnit tests that run the plug-in against the stubs, each with a fresh player, 100-health enemy,
 * 5-health body, orb manager and plug-in. The constructor resets the shared damage event, fixed
 * time and fired list, and because these statics are shared, parallel runs are disabled. Hit deals
 * a 10-damage crit from the player, optionally with a worm as inflictor. Launch gives stacks and
 * makes one plain hit per stack.
 */
using System;
using System.Collections.Generic;
using R2API;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using StormChilledWorms;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Host;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    /// <summary>
    /// Initializers run before the constructor, so the manager's OnEnable makes it
    /// OrbManager.instance before the plug-in exists.
    /// </summary>
    private readonly CharacterBody player = Body(100f), enemy = Body(100f), weak = Body(5f);
    private readonly List<GameObject> fired = ProjectileManager.instance.fired;
    private readonly OrbManager orbs = new GameObject().AddComponent<OrbManager>();
    private readonly ItemDef item;

    public Tests()
    {
        // Removes earlier tests' handlers so only this test's StormWorms answers hits.
        GlobalEventManager.onServerDamageDealt = null;
        Time.fixedTime = 0f;
        // Clearing the singleton's list makes fired[0] this test's first worm.
        fired.Clear();
        Load();
        new GameObject().AddComponent<StormWorms>();
        item = ItemAPI.added[^1].ItemDef;
    }

    private void Hit(GameObject worm = null, CharacterBody victim = null, ProcChainMask mask = default) =>
        Host.Hit(player.gameObject, (victim ?? enemy).mainHurtBox, 10f, worm, mask);

    private void Launch(int stacks)
    {
        player.inventory.GiveItem(item, stacks);
        for (int i = 0; i < stacks; i++) Hit();
    }

    [Fact]
    public void StartAddsTheItemTheWormAndTheHook()
    {
        Assert.Equal((ItemTier.Boss, false, true),
            (item.tier, ContentAddition.projectiles[^1].activeSelf, GlobalEventManager.onServerDamageDealt != null));
    }

    [Theory]
    [InlineData(0f, false)]
    [InlineData(float.PositiveInfinity, false)]
    [InlineData(2f, true)]
    public void PositiveFiniteIsTrueOnlyAboveZeroAndFinite(float value, bool expected) =>
        Assert.Equal(expected, StormWorms.PositiveFinite(value));

    [Fact]
    public void HitsLaunchWormsUpToOnePerStackButNotFromMarkedHits()
    {
        // Two stacks give two worms; the next hit finds 2 >= 2, and after a third stack a hit
        // carrying a worm's marked mask still fires none.
        Launch(2);
        Hit();
        player.inventory.GiveItem(item, 1);
        Hit(mask: fired[0].GetComponent<ProjectileController>().procChainMask);
        Assert.Equal((2, player.gameObject), (fired.Count, fired[0].GetComponent<ProjectileController>().owner));
    }

    [Fact]
    public void CountDropsDisabledOverlapsAndDestroyedWorms()
    {
        Launch(3);
        fired[0].GetComponent<ProjectileOverlapAttack>().enabled = false;
        UnityEngine.Object.Destroy(fired[1]);
        Assert.Equal(1, StormWormProjectile.Count(player.gameObject));
    }

    [Fact]
    public void WormHitsSlowAndFreezeOncePerWindowPerVictim()
    {
        Launch(2);
        SetStateOnHurt freeze = enemy.GetComponent<SetStateOnHurt>();
        Hit(fired[0]);
        Time.fixedTime = 2.5f;
        Hit(fired[1]);
        Hit(fired[1], weak);
        // The expected 5.5 is the 2.5 hit plus a 3s slow, and 2 is the freeze from the t=0 hit,
        // not renewed at 2.5 within the same victim's window; the 5-health body dies and gets no
        // slow.
        Assert.Equal((5.5f, 2f, 0), (enemy.buffEndTimes[RoR2Content.Buffs.Slow80], freeze.frozenUntil, weak.buffEndTimes.Count));
        // The window reopens at 3, but canBeFrozen set to false keeps frozenUntil at 2.
        Time.fixedTime = 3f;
        freeze.canBeFrozen = false;
        Hit(fired[1]);
        Assert.Equal(2f, freeze.frozenUntil);
    }

    [Fact]
    public void EachWormSendsOneMarkedOrbASecondWithAManagerAnOwnerAndADamage()
    {
        Launch(3);
        // First orb: 3 is 30% of 10, the crit is kept, coefficient .2, Void colour, and the
        // reserved proc plus the AttackSpeedOnCrit and Thorns bits.
        Hit(fired[0]);
        LightningOrb orb = Assert.IsType<StormLightningOrb>(orbs.orbs[0]);
        Assert.Equal((3f, true, .2f, DamageColorIndex.Void, true), (orb.damageValue, orb.isCrit, orb.procCoefficient, orb.damageColorIndex,
            ProcTypeAPI.HasModdedProc(orb.procChainMask, StormWorms.Proc) && orb.procChainMask.HasProc(ProcType.AttackSpeedOnCrit) &&
            orb.procChainMask.HasProc(ProcType.Thorns)));
        // Toward the expected four: at .5 worm 0 sends nothing within its second, worm 1 sends its
        // first, and worm 0 sends again once reactivated.
        Time.fixedTime = .5f;
        Hit(fired[0]);
        Hit(fired[1]);
        fired[0].SetActive(false);
        fired[0].SetActive(true);
        Hit(fired[0]);
        // At 2 the ownerless worm and the NaN-damage worm send none; worm 0 sends the fourth orb,
        // at the weak body it kills.
        fired[1].GetComponent<ProjectileController>().owner = null;
        fired[2].GetComponent<ProjectileDamage>().damage = float.NaN;
        Time.fixedTime = 2f;
        Hit(fired[1]);
        Hit(fired[2]);
        Hit(fired[0], weak);
        // Destroy deactivates the object, whose OnDisable clears OrbManager.instance, so the hit
        // at 3 adds nothing.
        UnityEngine.Object.Destroy(orbs.gameObject);
        Time.fixedTime = 3f;
        Hit(fired[0]);
        Assert.Equal((4, weak.mainHurtBox), (orbs.orbs.Count, orbs.orbs[3].target));
    }

    [Fact]
    public void FrostTextureRecoloursEachModeOnceAndNotWithoutADevice()
    {
        SystemInfo.graphicsDeviceType = GraphicsDeviceType.Null;
        // Without a graphics device, the source texture itself is expected back.
        Texture2D headless = Visuals.FrostTexture(Icon, false, false, true);
        SystemInfo.graphicsDeviceType = GraphicsDeviceType.Vulkan;
        Color32[] plain = Visuals.FrostTexture(Icon).GetPixels32(), icon = item.pickupIconSprite.texture.GetPixels32();
        Assert.Equal(new[] { new Color32(208, 212, 214, 255), new Color32(144, 152, 155, 128), new Color32(200, 150, 40, 255),
            new Color32(184, 207, 219, 128), new Color32(200, 200, 200, 255) }, new[] { plain[0], icon[2], icon[0],
            Visuals.FrostTexture(Icon, false, true).GetPixels32()[2], Visuals.FrostTexture(Icon, false, true, true).GetPixels32()[1] });
        // Repeating the icon's flag combination returns the icon's own texture, so each source and
        // mode is expected to be frosted once.
        Assert.Equal((Icon, item.pickupIconSprite.texture), (headless, Visuals.FrostTexture(Icon, true, true, true)));
    }

    [Fact]
    public void FrostIconNormalisesThePivot()
    {
        // A pivot of (.5, .25) on the 2 by 2 sprite is (1, .5) in pixels; the source sprite's name
        // is never set, so only the prefix remains.
        Assert.Equal((new Vector2(1f, .5f), "Glacial_"), (item.pickupIconSprite.pivot, item.pickupIconSprite.name));
        Assert.Throws<InvalidOperationException>(() => Visuals.FrostIcon(null));
    }

    [Fact]
    public void FrostMaterialRecoloursOneCopyPerSource()
    {
        Material source = Worm.GetComponent<Renderer>().sharedMaterials[0], frost = Visuals.FrostMaterial(source);
        // Frosting the same source again, or an already frosted material, returns the same copy;
        // the source's .5 alpha survives.
        Assert.Equal((new Color(.78f, .92f, 1f, .5f), Visuals.FrostTexture(Icon), frost, frost),
            (frost.GetColor("_Color"), frost.GetTexture("_MainTex"), Visuals.FrostMaterial(source), Visuals.FrostMaterial(frost)));
    }

    [Fact]
    public void FrostModelFrostsTheCloneAndLeavesTheNativePrefab()
    {
        GameObject worm = ContentAddition.projectiles[^1];
        ParticleSystem particles = worm.GetComponent<ParticleSystem>();
        Assert.Equal(("GlacialWorm_matWorm", "GlacialWorm_matWorm", "Glacial_matWorm", false, Visuals.Ice, Visuals.Ice, .5f),
            (worm.GetComponent<Renderer>().sharedMaterials[0].name, worm.GetComponent<CharacterModel>().baseRendererInfos[0].defaultMaterial.name,
                worm.GetComponent<ParticleSystemRenderer>().sharedMaterials[0].name, worm.GetComponent<ItemDisplay>().canBeEliteRecolored,
                worm.GetComponent<Light>().color, particles.main.startColor, particles.colorOverLifetime.color.gradient.alphaKeys[0].alpha));
        // The stub's Instantiate shares arrays, so this catches writes into the native prefab's
        // own entries.
        Assert.Equal(("matWorm", null), (Worm.GetComponent<Renderer>().sharedMaterials[0].name,
            Worm.GetComponent<CharacterModel>().baseRendererInfos[0].defaultMaterial));
        Assert.Throws<InvalidOperationException>(() => Visuals.FrostPrefab(null, "missing"));
    }

    [Fact]
    public void LoadFindsNativeAssetsAndMissingOnesThrow()
    {
        Assert.Equal("matWorm", Visuals.Load<Material>("matWorm").name);
        Assert.Throws<InvalidOperationException>(() => Visuals.Load<GameObject>("missing"));
    }
}
