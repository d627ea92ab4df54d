// Stand-in for the game's RoR2 namespace.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace RoR2;

public enum TeamIndex { None }
public enum ItemTier { Tier1, Boss }
public enum DamageColorIndex { Default, Void }
public enum ProcType { AttackSpeedOnCrit, Thorns }

public class CharacterBody : MonoBehaviour
{
    public HurtBox mainHurtBox;
    public Inventory inventory;
    public readonly Dictionary<BuffDef, float> buffEndTimes = new Dictionary<BuffDef, float>();
    public void AddTimedBuff(BuffDef buffDef, float duration) => buffEndTimes[buffDef] = Time.fixedTime + duration;
}

public class HealthComponent : MonoBehaviour
{
    public float health;
    public bool alive => health > 0f;

    /// <summary>
    /// Subtracts the raw damage and reports every hit, even on a dead victim; the game also applies
    /// crits and armour and handles death.
    /// </summary>
    public void TakeDamage(DamageInfo damageInfo)
    {
        health -= damageInfo.damage;
        GlobalEventManager.onServerDamageDealt?.Invoke(new DamageReport
        {
            damageInfo = damageInfo, victim = this, victimBody = GetComponent<CharacterBody>(),
            attackerBody = damageInfo.attacker?.GetComponent<CharacterBody>()
        });
    }
}

public class HurtBox : MonoBehaviour { }

public class DamageInfo
{
    public GameObject attacker, inflictor;
    public float damage;
    public bool crit;
    public Vector3 position;
    public ProcChainMask procChainMask;
}

public class DamageReport
{
    public DamageInfo damageInfo;
    public HealthComponent victim;
    public CharacterBody victimBody, attackerBody;
    public TeamIndex attackerTeamIndex;
}

public static class GlobalEventManager { public static Action<DamageReport> onServerDamageDealt; }

public class BuffDef : ScriptableObject { }

public static class RoR2Content
{
    public static class Buffs { public static readonly BuffDef Slow80 = new BuffDef(); }
}

public class SetStateOnHurt : MonoBehaviour
{
    public bool canBeFrozen = true;
    public float frozenUntil;
    public void SetFrozen(float duration) => frozenUntil = Time.fixedTime + duration;
}

public class Inventory : MonoBehaviour
{
    private readonly Dictionary<ItemDef, int> counts = new Dictionary<ItemDef, int>();
    public void GiveItem(ItemDef itemDef, int count) => counts[itemDef] = GetItemCount(itemDef) + count;
    public int GetItemCount(ItemDef itemDef) => counts.GetValueOrDefault(itemDef);
}

public class ItemDef : ScriptableObject
{
    public ItemTier tier;
    public string nameToken, pickupToken, descriptionToken;
    public Sprite pickupIconSprite;
    public GameObject pickupModelPrefab;
}

public struct ProcChainMask
{
    public uint mask;
    public ulong moddedMask;
    public void AddProc(ProcType procType) => mask |= 1u << (int)procType;
    public bool HasProc(ProcType procType) => (mask & 1u << (int)procType) != 0;
}

public class CharacterModel : MonoBehaviour
{
    public RendererInfo[] baseRendererInfos;
    public bool forceUpdate;

    public struct RendererInfo
    {
        public Material defaultMaterial;
        public AssetReference defaultMaterialAddress;
        public Renderer renderer;
    }
}

public class ItemDisplay : MonoBehaviour
{
    public CharacterModel.RendererInfo[] rendererInfos;
    public bool canBeEliteRecolored = true;
}
