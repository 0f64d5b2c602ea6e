/// <summary>
/// Animation states: IDLE, which is zero and the default, plus laser, vulnerable, shockwave and
/// weapon pod states.
/// </summary>
public enum AnimationStateEnum
{
    IDLE,
    LASER,
    VULNERABLE,
    SHOCKWAVE,
    WEAPONPODS
}
