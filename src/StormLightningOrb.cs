using RoR2.Orbs;

namespace StormChilledWorms;

/// <summary>
/// The lightning a worm projectile sends at its victim.
/// </summary>
public sealed class StormLightningOrb : LightningOrb
{
}
