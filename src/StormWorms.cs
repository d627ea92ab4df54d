/*
 * Adds a boss-tier item whose holder's hits launch worm projectiles, and routes server damage
 * events between the item and its worms. Awake reserves a modded proc type and builds the item
 * from frosted copies of a native item's icon and pickup model, loaded by address. It then clones
 * the native worm body as the projectile and subscribes OnServerDamageDealt. That handler hands
 * each hit whose inflictor carries StormWormProjectile to that worm. Any other hit fires a new
 * worm, unless its mask carries the reserved proc or StormWormProjectile.Count for the attacker
 * has reached the item's stack count; the fired worm's mask gets that proc added.
 */
using BepInEx;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace StormChilledWorms;

/// <summary>
/// The plug-in's start: builds the item and its worm projectile, and routes damage to them.
/// </summary>
[BepInPlugin("com.stormchilledworms", "StormChilledWorms", "1.0.0")]
public sealed class StormWorms : BaseUnityPlugin
{
    /// <summary>
    /// Marks hits from worms and their lightning, so they launch no worm.
    /// </summary>
    internal static ModdedProcType Proc;
    private ItemDef item;
    private GameObject worm;

    internal static bool PositiveFinite(float value) => value > 0f && float.IsFinite(value);

    private void Awake()
    {
        Proc = ProcTypeAPI.ReserveProcType();
        ItemDef perforator = Visuals.Load<ItemDef>("RoR2/Base/FireballsOnHit/FireballsOnHit.asset");
        item = ScriptableObject.CreateInstance<ItemDef>();
        item.name = "StormChilledWorms";
        item.tier = ItemTier.Boss;
        item.nameToken = "STORMCHILLEDWORMS_NAME";
        item.pickupToken = "STORMCHILLEDWORMS_PICKUP";
        item.descriptionToken = "STORMCHILLEDWORMS_DESC";
        item.pickupIconSprite = Visuals.FrostIcon(perforator.pickupIconSprite);
        item.pickupModelPrefab = Visuals.FrostPrefab(perforator.pickupModelPrefab, "StormChilledWormsPickup");
        ItemAPI.Add(new CustomItem(item, new ItemDisplayRuleDict()));
        LanguageAPI.Add(item.nameToken, "Storm-Chilled Worms");
        LanguageAPI.Add(item.pickupToken, "Hits launch chilled worms.");
        LanguageAPI.Add(item.descriptionToken, "Hits launch a chilled worm, 1 (+1 per stack) at a time. Worm hits slow by 80% " +
            "for 3s, freeze for 2s once per 3s, and shock for 30% damage once a second.");

        worm = PrefabAPI.InstantiateClone(Visuals.Load<GameObject>("RoR2/Base/ElectricWorm/ElectricWormBody.prefab"),
            "StormChilledWorm", true);
        Visuals.FrostModel(worm, true);
        worm.AddComponent<ProjectileController>();
        worm.AddComponent<ProjectileDamage>();
        worm.AddComponent<ProjectileOverlapAttack>();
        worm.AddComponent<StormWormProjectile>();
        ContentAddition.AddProjectile(worm);
        GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
    }

    private void OnServerDamageDealt(DamageReport report)
    {
        DamageInfo hit = report.damageInfo;
        // Unity's bool check treats a destroyed inflictor as none, so such a hit falls through to
        // the launch path below.
        StormWormProjectile projectile = hit.inflictor ? hit.inflictor.GetComponent<StormWormProjectile>() : null;
        if (projectile)
        {
            projectile.OnHit(report);
            return;
        }
        Inventory inventory = report.attackerBody ? report.attackerBody.inventory : null;
        // The checks run in order, so a missing inventory or a marked mask returns before Count is
        // called; with 2 stacks and a Count of 2, 2 >= 2 returns without firing.
        if (!inventory || ProcTypeAPI.HasModdedProc(hit.procChainMask, Proc) ||
            StormWormProjectile.Count(hit.attacker) >= inventory.GetItemCount(item)) return;
        // ProcChainMask is a struct, so marking this copy leaves the hit's own mask unchanged.
        ProcChainMask mask = hit.procChainMask;
        ProcTypeAPI.AddModdedProc(ref mask, Proc);
        ProjectileManager.instance.FireProjectile(new FireProjectileInfo
        {
            projectilePrefab = worm, position = hit.position, owner = hit.attacker, damage = hit.damage, crit = hit.crit,
            procChainMask = mask
        });
    }
}
