// The host: loads the game's assets, adds the plug-in as the loader does, plays a fight.
using System;
using RoR2;
using RoR2.Orbs;
using StormChilledWorms;
using UnityEngine;

Host.Load();
// Created first, so its OnEnable sets OrbManager.instance before any worm sends lightning; its
// list collects every orb.
OrbManager orbs = new GameObject().AddComponent<OrbManager>();
// Adding the plug-in to an active object runs its Awake at once, and Awake loads the addresses
// Host.Load registered, so these lines must come in this order.
new GameObject().AddComponent<StormWorms>();
ItemDef item = R2API.ItemAPI.added[0].ItemDef;
// Pixel 1 is the blue one, read back from the item's frosted icon.
Color32 blue = item.pickupIconSprite.texture.GetPixels32()[1];
Console.WriteLine($"tier {item.tier}, icon's blue frosted to ({blue.r}, {blue.g}, {blue.b})");
CharacterBody player = Host.Body(100f), enemy = Host.Body(1000f);
player.inventory.GiveItem(item, 2);
var fired = RoR2.Projectile.ProjectileManager.instance.fired;

void Hit(GameObject worm, CharacterBody victim, float time, string who)
{
    Time.fixedTime = time;
    Host.Hit(player.gameObject, victim.mainHurtBox, 10f, worm);
    victim.buffEndTimes.TryGetValue(RoR2Content.Buffs.Slow80, out float slow);
    Console.WriteLine($"t={time} {who} hits for 10: worms {fired.Count}, slow until {slow}, frozen until " +
        $"{victim.GetComponent<SetStateOnHurt>().frozenUntil}, orbs {orbs.orbs.Count}");
}
// With two stacks, only the first two of these three hits can launch a worm.
for (int i = 0; i < 3; i++) Hit(null, enemy, 0f, "player (2 stacks)");
Hit(fired[0], enemy, 0f, "worm 1");
Hit(fired[1], enemy, .5f, "worm 2");
Hit(fired[0], enemy, .5f, "worm 1");
Hit(fired[0], enemy, 3f, "worm 1");
Hit(fired[1], Host.Body(5f), 3f, "worm 2, killing,");
LightningOrb orb = (LightningOrb)orbs.orbs[0];
Console.WriteLine($"{orb.GetType().Name}: damage {orb.damageValue}, crit {orb.isCrit}, coefficient {orb.procCoefficient}, " +
    $"{orb.damageColorIndex}, marks AttackSpeedOnCrit {orb.procChainMask.HasProc(ProcType.AttackSpeedOnCrit)}, Thorns {orb.procChainMask.HasProc(ProcType.Thorns)}");
// With worm 1's overlap off the count drops below two, so only the orb's mask decides whether this
// hit launches a worm.
fired[0].GetComponent<RoR2.Projectile.ProjectileOverlapAttack>().enabled = false;
Host.Hit(orb.attacker, orb.target, orb.damageValue, null, orb.procChainMask);
Console.WriteLine($"worm 1's overlap off, then the orb hits: worms {fired.Count}");
Hit(null, enemy, 3f, "player");
