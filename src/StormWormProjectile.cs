/*
 * Tracks every enabled projectile of this kind in one shared set, so Count can tally the ones per
 * owner whose overlap attack is still enabled. OnHit takes a damage report for a victim hit by
 * this projectile. It slows a living victim and freezes it when its own cooldown allows. At most
 * once per second per projectile, it then launches a lightning orb at the victim.
 */
using R2API;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using System.Collections.Generic;
using UnityEngine;

namespace StormChilledWorms;

public sealed class StormWormProjectile : MonoBehaviour
{
    /// <summary>
    /// Membership follows OnEnable and OnDisable, so the set holds only projectiles that are
    /// currently enabled.
    /// </summary>
    private static readonly HashSet<StormWormProjectile> active = new HashSet<StormWormProjectile>();
    private ProjectileController controller;
    private ProjectileOverlapAttack overlap;
    private float nextLightning;

    private void Awake()
    {
        controller = GetComponent<ProjectileController>();
        overlap = GetComponent<ProjectileOverlapAttack>();
    }

    private void OnEnable()
    {
        // Reset on each enable, so the first hit after enabling can always fire lightning.
        nextLightning = 0f;
        active.Add(this);
    }

    private void OnDisable()
    {
        active.Remove(this);
    }

    internal static int Count(GameObject owner)
    {
        int count = 0;
        // Unity's bool checks skip entries whose object or components were destroyed.
        foreach (StormWormProjectile projectile in active)
            if (projectile && projectile.controller && projectile.controller.owner == owner && projectile.overlap &&
                projectile.overlap.enabled)
                count++;
        return count;
    }

    internal void OnHit(DamageReport report)
    {
        CharacterBody body = report.victimBody;
        if (report.victim.alive)
        {
            body.AddTimedBuff(RoR2Content.Buffs.Slow80, 3f);
            SetStateOnHurt freeze = body.GetComponent<SetStateOnHurt>();
            if (freeze && freeze.canBeFrozen)
            {
                // The cooldown lives on the victim, not the projectile, so every projectile shares
                // one freeze window per body: a freeze at t=10 sets 13, and hits at 11 or 12.9
                // only slow.
                StormWormFreezeCooldown cooldown = body.GetComponent<StormWormFreezeCooldown>();
                if (!cooldown) cooldown = body.gameObject.AddComponent<StormWormFreezeCooldown>();
                if (Time.fixedTime >= cooldown.nextFreeze)
                {
                    cooldown.nextFreeze = Time.fixedTime + 3f;
                    freeze.SetFrozen(2f);
                }
            }
        }
        if (!OrbManager.instance || Time.fixedTime < nextLightning || !controller || !controller.owner) return;
        ProjectileDamage damage = GetComponent<ProjectileDamage>();
        if (!damage || !StormWorms.PositiveFinite(damage.damage)) return;
        // The window is consumed only after every check passes, so a failed attempt doesn't block
        // the next hit.
        nextLightning = Time.fixedTime + 1f;
        ProcChainMask mask = controller.procChainMask;
        ProcTypeAPI.AddModdedProc(ref mask, StormWorms.Proc);
        mask.AddProc(ProcType.AttackSpeedOnCrit);
        mask.AddProc(ProcType.Thorns);
        StormLightningOrb orb = new StormLightningOrb
        {
            attacker = controller.owner,
            teamIndex = report.attackerTeamIndex,
            origin = report.damageInfo.position,
            target = body.mainHurtBox,
            damageValue = damage.damage * 0.30f,
            isCrit = damage.crit,
            procChainMask = mask,
            procCoefficient = 0.20f,
            damageColorIndex = DamageColorIndex.Void
        };
        OrbManager.instance.AddOrb(orb);
    }
}
