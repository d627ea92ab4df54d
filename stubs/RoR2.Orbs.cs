// Stand-in for the game's RoR2.Orbs namespace: orbs are kept, not flown.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.Orbs;

public class Orb
{
    public Vector3 origin;
    public HurtBox target;
}

public class LightningOrb : Orb
{
    public GameObject attacker;
    public TeamIndex teamIndex;
    public float damageValue, procCoefficient;
    public bool isCrit;
    public ProcChainMask procChainMask;
    public DamageColorIndex damageColorIndex;
}

public class OrbManager : MonoBehaviour
{
    public static OrbManager instance;
    public readonly List<Orb> orbs = new List<Orb>();
    private void OnEnable() => instance = this;
    private void OnDisable() => instance = null;
    /// <summary>
    /// Only stores orbs; the game flies each to its target.
    /// </summary>
    public void AddOrb(Orb orb) => orbs.Add(orb);
}
