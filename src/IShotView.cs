/*
 * Shot contract: settable damage, speed, lifetime, impact force, area-of-effect flag and range,
 * and explode-on-death flag, plus read-only scale bounds for growth over lifetime. Owners are set
 * as an actor or a coop station, and the shot takes its weapon, damage amplifiers, a game state
 * broadcaster and a destroy call.
 */
using Evdarel;
using Evdarel.StatSystem;
using UnityEngine;

public interface IShotView {
    float Damage { set; get; }
    bool AoE { set; get; }
    float BulletSpeed { set; get; }
    float LifeTime { set; get; }
    float ImpactForce { set; get; }
    float AoERange { set; get; }
    bool ExplodeOnDeath { set; get; }
    bool IncreaseSizeOverLifeTime { get;}
    float MinScale { get; }
    float MaxScale { get; }

    ISkyActorView Owner { get; }
    ICoopStation StationOwner { get; }
    void SetOwner(ISkyActorView owner);
    void SetStationOwner(ICoopStation station);
    void SetWeapon(IWeaponView weapon);
    void AddAmplifier(float amount);
    void InitBroadcaster(ShotGameStateBroadcaster broadcaster);
    
    void DestroyMe();
}
