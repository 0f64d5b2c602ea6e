/*
 * Serializable data for a sky actor: health, armor, movement, dive and health-bar settings, plus
 * runtime flags for overdrive, rage, reflection and death. The controller changes this state and
 * calls Die, HealthIsLow and HealthIsSafe, which raise the matching events. GetName and
 * GetBigCatchSprite supply the encyclopedia entry.
 */
using System;
using System.Collections.Generic;
using Evdarel.Data;
using UnityEngine;

namespace Evdarel
{
  [Serializable]
  public class SkyActorModel : BaseModel, IEncyclopediaEnemyEntry
  {
    /// <summary>
    /// Variant tag within an ActorType; the controller matches it for kill stats and achievements.
    /// </summary>
    public enum AdditionalActorInformation
    {
      NONE,
      GOLD,
      SILVER,
      WHITE,
      WHALE,
      TRADER,
      BOSS1,
      BOSS2,
      BOSS3,
      BOSSFINAL,
      RED, // pirate
      BLACK // pirate
    }

    #region serialize fields
    public HealthSystem healthSystem;
 
    public Sprite BigCatchSprite;
    public bool CanUsePortal;
    public bool IsInvulnerable;
    public float baseArmor = 0;
    public bool DontCountFriendlyFire = false;
    public float speed;
    public bool OutlineWhenHidden;
    public ActorType myType;
    public AdditionalActorInformation AdditionalActorInfo;
    public bool PreventGameObjectDestruction;
    public AnimationCurve DiveEasing;
    /// <summary>
    /// Keyed armor modifiers that the controller sums onto baseArmor; keys must be unique.
    /// </summary>
    public Dictionary<string, float> ArmorChanges = new Dictionary<string, float>();
    public bool NoHealthBar = false;
 
    public float DealingCollisionDamage = 1f;
 
    #endregion serialize fields
 
    #region non-serialized
 
    /// <summary>
    /// Default collision damage returned by DefaultCollisionDamage, which subclasses may override.
    /// </summary>
    private readonly float _collisionDmg = 1;
 
    #endregion non-serialized
    private bool isActive = true;
    
    #region properties
    public bool Harpooned { get; private set; }
 
    public void SetHarpooned(bool harpooned)
    {
      Harpooned = harpooned;
    }
 
    public float CurrentArmor { get; private set; }
    public virtual float DefaultCollisionDamage => _collisionDmg;
 
    /// <summary>
    /// Set only by Die, and never reset here.
    /// </summary>
    public bool IsDead { get; private set; }
    public bool IsActive { get => isActive; set => isActive = value; }
    #endregion
 
    #region Running Modifiers
    public float OverdriveAmplifier { get; set; }
 
    public float OverdriveCooldown { get; set; }
 
    public bool UseOverdrive { get; set; }
 
    public bool AfterShotCancel { get; set; }
 
    public float RageAmplifier { get; set; }
 
    public bool UseRage { get; set; }
    #endregion
 
    /// <summary>
    /// Compared with healthSystem.Percentage; at or below this value the controller raises the
    /// low-health event.
    /// </summary>
    [Header("Low Health")] 
    [Tooltip("When does low health event trigger? From 0 to 1")]
    public float lowHealthPercentage = 0.2f;
 
    public static bool IsAFish(ActorType type)
    {
      return type == ActorType.LargeFish || type == ActorType.MediumFish || type == ActorType.SmallFish;
    }
 
    /// <summary>
    /// When false, collisions never deal damage to this actor.
    /// </summary>
    public bool takesBumpDamage = true;
 
    #region events
    public event Action OnDeath;
    public event Action OnHealthIsLow;
    public event Action OnHealthIsSafe;
    #endregion
 
    #region Dive
    [Header("Dive Settings")] 
    public float DiveSpeedDamping = 0.6f;
    public float DiveTransitionDuration = 2.0f;
    public float FinalDiveSpeed = 150;
    public bool DeleteAfterDive = true;
    #endregion 
 
    #region Healthbar
    [Header("Healthbar Settings")]
    public float HealthBarSize = 0.1f;
    public float HealthBarThickness = 10f;
 
    [Range(0.0f, 0.5f)]
    public float HealthBarLinearSegmentPadding = 0.1f;
    #endregion Healthbar

    public static ISkyActorView DummySkyActor { get; set; }
 
    public bool ReflectingBullets { get; set; }
 
    /// <summary>
    /// Marks the model dead before raising OnDeath, so handlers already see IsDead as true.
    /// </summary>
    public void Die()
    {
      IsDead = true;
      if (OnDeath != null) OnDeath();
    }
 
    public virtual void KilledByPlayer()
    {
    }
 
    /// <summary>
    /// Keeps an existing health system, such as a serialized one, and creates a default only when
    /// none is set.
    /// </summary>
    public void InitalizeHealthSystem()
    {
      if (healthSystem == null)
      {
        healthSystem = new HealthSystem();
      }
    }
 
    public void SetArmor(float newArmor)
    {
      CurrentArmor = newArmor;
    }
 
    public void HealthIsLow()
    {
      if (OnHealthIsLow != null) OnHealthIsLow();
    }
 
    public void HealthIsSafe()
    {
      if (OnHealthIsSafe != null) OnHealthIsSafe();
    }

    /// <summary>
    /// The encyclopedia name is the enum name of myType.
    /// </summary>
    public string GetName() => myType.ToString();
    public Sprite GetBigCatchSprite() => BigCatchSprite;
  }
}
