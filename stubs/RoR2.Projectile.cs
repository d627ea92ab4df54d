// Stand-in for the game's RoR2.Projectile namespace.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.Projectile;

public class ProjectileController : MonoBehaviour
{
    public GameObject owner;
    public ProcChainMask procChainMask;
}

public class ProjectileDamage : MonoBehaviour
{
    public float damage;
    public bool crit;
}

public class ProjectileOverlapAttack : MonoBehaviour { }

public struct FireProjectileInfo
{
    public GameObject projectilePrefab, owner;
    public Vector3 position;
    public float damage;
    public bool crit;
    public ProcChainMask procChainMask;
}

public class ProjectileManager
{
    public static readonly ProjectileManager instance = new ProjectileManager();
    public readonly List<GameObject> fired = new List<GameObject>();

    public void FireProjectile(FireProjectileInfo info)
    {
        // info.position is ignored here; the game spawns the projectile at that position.
        GameObject projectile = Object.Instantiate(info.projectilePrefab, info.projectilePrefab.name);
        ProjectileController controller = projectile.GetComponent<ProjectileController>();
        (controller.owner, controller.procChainMask) = (info.owner, info.procChainMask);
        ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
        (damage.damage, damage.crit) = (info.damage, info.crit);
        projectile.SetActive(true);
        fired.Add(projectile);
    }
}
