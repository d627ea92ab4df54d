// Stand-in for R2API: additions are kept for the host; texts go nowhere.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace R2API;

public static class PrefabAPI
{
    /// <summary>
    /// registerNetwork is ignored; R2API would register the clone as a network prefab.
    /// </summary>
    public static GameObject InstantiateClone(GameObject g, string nameToUse, bool registerNetwork) => Object.Instantiate(g, nameToUse);
}

public enum ModdedProcType { }

public static class ProcTypeAPI
{
    private static int reserved;
    public static ModdedProcType ReserveProcType() => (ModdedProcType)reserved++;
    public static void AddModdedProc(ref ProcChainMask mask, ModdedProcType procType) => mask.moddedMask |= 1ul << (int)procType;
    public static bool HasModdedProc(ProcChainMask mask, ModdedProcType procType) => (mask.moddedMask & 1ul << (int)procType) != 0;
}

public class ItemDisplayRuleDict { }

public class CustomItem
{
    public ItemDef ItemDef;
    public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules) => ItemDef = itemDef;
}

public static class ItemAPI
{
    public static readonly List<CustomItem> added = new List<CustomItem>();
    public static void Add(CustomItem item) => added.Add(item);
}

public static class LanguageAPI
{
    /// <summary>
    /// Discards the text; R2API stores it under the key.
    /// </summary>
    public static void Add(string key, string text) { }
}

public static class ContentAddition
{
    public static readonly List<GameObject> projectiles = new List<GameObject>();
    public static void AddProjectile(GameObject projectile) => projectiles.Add(projectile);
}
