/// <summary>
/// Actor kinds, from fish sizes to player, pirates, security, police and hunters; None is zero and
/// the enum's default.
/// </summary>
public enum ActorType
{
    None,
    SmallFish,
    MediumFish,
    LargeFish,
    Player,
    Pirate,
    PirateWarmachine,
    SecurityDrone,
    SecurityEnforcer,
    Fisher,
    GranariaPolice,
    FortuneHunter
}
