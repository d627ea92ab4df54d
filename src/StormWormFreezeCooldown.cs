using UnityEngine;

namespace StormChilledWorms;

/// <summary>
/// Kept on a victim, so every worm projectile shares one freeze window per victim.
/// </summary>
public sealed class StormWormFreezeCooldown : MonoBehaviour
{
    internal float nextFreeze;
}
