/*
 * Applies damage, healing, armor and temporary modifiers to a sky actor's model, and reacts when
 * that actor dies. Setup initializes the model's health system and checks its low-health state
 * straight away. Collisions, attacks and DealDamage all funnel into dealDamage, which scales the
 * hit by armor, lowers health, then runs CheckCriticalHealth and CheckDeath. GotAttackedBy uses
 * that death result either to credit a player kill with stats, achievements and encyclopedia
 * entries, or to send analytics when the player itself dies. Armor is rebuilt from the model's
 * keyed ArmorChanges whenever an entry is added or removed.
 */
using System.Collections.Generic;
using CydaNix.Analytics;
using Evdarel.Achievements.Framework.Manager.Extensions;
using UnityEngine;

namespace Evdarel
{
  public class SkyActorController<M> : BaseController<M> where M : SkyActorModel
  {
    #region Initialization
    public SkyActorController()
    {
    }
 
    /// <summary>
    /// Health is initialized after the base setup, and the low-health state is evaluated at once so
    /// listeners get an initial low or safe event.
    /// </summary>
    public override void Setup(M model)
    {
      base.Setup(model);
      SetStartHealth();
    }
    #endregion Initialization
 
    #region Boolean Stuff
    #region Setting Health
    public void SetStartHealth()
    {
      var m = Model;
      m.InitalizeHealthSystem();
 
      CheckCriticalHealth();
    }
 
    /// <summary>
    /// Only MaxHealth is assigned here; the critical check then re-evaluates the health percentage
    /// against the new maximum.
    /// </summary>
    public void SetStartHealth(float newHealth)
    {
      Model.healthSystem.MaxHealth = newHealth;
 
      CheckCriticalHealth();
    }
    #endregion Setting Health
 
    /// <summary>
    /// Damage is picked by precedence, with later matches overriding earlier ones: the model's
    /// default, then an ISkyActorView in the other object's children, then a FishAIView on it, then
    /// +10 when hooked. A MinkWhaleController replaces the value outright, so the hooked bonus is
    /// lost in that case.
    /// </summary>
    public virtual void OnCollision(Collision collision, Rigidbody rigidbody, bool isHooked)
    {
      var m = Model;
      var dmg = m.DefaultCollisionDamage;
      var go = collision.gameObject.GetComponentInChildren<ISkyActorView>();
      if (go != null)
      {
        dmg = go.DealingCollisionDamage;
      }
 
      var go2 = collision.gameObject.GetComponent<FishAIView>();
      if (go2 != null)
      {
        dmg = go2.Model.DefaultCollisionDamage;
      }
 
      if (isHooked)
      {
        dmg += 10;
      }
 
      var minkWhaleController = collision.gameObject.GetComponentInChildren<MinkWhaleController>();
      if (minkWhaleController != null)
      {
        dmg = minkWhaleController.RamDamage;
      }
 
      // With bump damage turned off, collisions still pick a damage value but never reach
      // dealDamage.
      if (Model.takesBumpDamage)
      {
        dealDamage(dmg, rigidbody);
      }
    }
 
    /// <summary>
    /// Death-dependent work happens only when this hit caused the transition to dead; CheckDeath
    /// returns true just once, so later hits on a dead actor return early.
    /// </summary>
    public virtual void GotAttackedBy(ISkyActorView attacker, float damage, Rigidbody rigidbody, bool overrideInvulnerability = false)
    {
      var died = dealDamage(damage, rigidbody, overrideInvulnerability);
      if (!died)
      {
        return;
      }
 
      if (attacker != null && attacker.ActorType == ActorType.Player)
      {
        Model.KilledByPlayer();
        UnlockKillAchievements();
 
        // In the single-player default style the attacker is cast to PlayerView to record the kill
        // by the victim's type.
        if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
        {
          var p = attacker as PlayerView;
          p!.AddKillStat(Model.myType);
        }
        // This relies on enum order: only ActorType values declared after Player get an
        // encyclopedia entry.
        if (Model.myType > ActorType.Player)
        {
          Data.Encyclopedia.Instance.AddEntry(Model);
        }
      }
      else if (Model.myType == ActorType.Player)
      {
        // The player's death is reported as the attacker's type name, the damage of the final hit,
        // the current level layer, and the time since game, run and level start, truncated to
        // whole seconds by Convert.ToInt64.
        if (attacker != null)
          AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.PlayerDeathInteraction,
                                      AnalyticsCommon.EvAction.GoldenShotActorType, System.Enum.GetName(typeof(ActorType), attacker.ActorType));
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.PlayerDeathInteraction,
                                    AnalyticsCommon.EvAction.GoldenShotStats, AnalyticsCommon.EvLabel.Damage,
                                    System.Convert.ToInt64(damage));
        AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.PlayerDeathInteraction,
                                    AnalyticsCommon.EvAction.GoldenShotStats, AnalyticsCommon.EvLabel.Level,
                                    GameView.Instance.LevelView.CurrentLayer);
        AnalyticsCommon.GUALogTiming(AnalyticsCommon.EvCategory.Timings,
                                     System.Convert.ToInt64(Time.time - GameView.Instance.GameStartTime), "PlayerDeath", "GameTime");
        AnalyticsCommon.GUALogTiming(AnalyticsCommon.EvCategory.Timings,
                                     System.Convert.ToInt64(Time.time - GameView.Instance.RunStartTime), "PlayerDeath", "RunTime");
        AnalyticsCommon.GUALogTiming(AnalyticsCommon.EvCategory.Timings,
                                     System.Convert.ToInt64(Time.time - GameView.Instance.LevelStartTime), "PlayerDeath", "LevelTime");
      }
      else if (attacker != null)
      {
        // When a non-player attacker kills a non-player actor, the attacker's queue is cleared.
        attacker.ClearQueue();
      }
    }
 
    public bool DealDamage(float dmg, Rigidbody rigidbody)
    {
      return dealDamage(dmg, rigidbody);
    }
 
    /// <summary>
    /// Returns whether this call killed the actor. Invulnerability skips the health change unless
    /// overrideInvulnerability is set, but the critical and death checks still run either way.
    /// </summary>
    private bool dealDamage(float dmg, Rigidbody rigidbody, bool overrideInvulnerability = false)
    {
      if (!Model.IsInvulnerable || overrideInvulnerability)
      {
        const float minDmg = 0;
        const float maxDmg = 100;
        var m = Model;
        // Armor acts as a percentage reduction: with 25 armor, 8 damage becomes (100 − 25) / 100 ×
        // 8 = 6. CalculateArmor caps armor at 99, so at least 1% of a hit gets through, and Max
        // clamps negative results to 0, so this path never heals.
        var normalizedDmg = Mathf.Max(minDmg, (maxDmg - m.CurrentArmor) / 100 * dmg);
        Model.healthSystem.Health -= normalizedDmg;
        DamageNumberParticles.Instance.Spawn(normalizedDmg, rigidbody.position, rigidbody.velocity);
      }
 
      CheckCriticalHealth();
      return CheckDeath();
    }
 
    /// <summary>
    /// Health rises with no clamping done here, and only the low-health state is re-checked, not
    /// death.
    /// </summary>
    public void AddHealth(float amount)
    {
      Model.healthSystem.Health += amount;
 
      CheckCriticalHealth();
    }
 
    /// <summary>
    /// A key that is already present is ignored, keeping its first value; to change an amount,
    /// remove the key first.
    /// </summary>
    public void AddArmorChange(string key, float amount)
    {
      if (!Model.ArmorChanges.ContainsKey(key))
      {
        Model.ArmorChanges.Add(key, amount);
        CalculateArmor();
      }
    }
 
    public void RemoveArmorChange(string key)
    {
      if (Model.ArmorChanges.ContainsKey(key))
      {
        Model.ArmorChanges.Remove(key);
        CalculateArmor();
      }
    }
 
    /// <summary>
    /// Sums all keyed changes onto baseArmor and clamps to 0–99. For example, base 10 plus changes
    /// of 30 and 70 gives 110, stored as 99.
    /// </summary>
    private void CalculateArmor()
    {
      var sum = 0f;
      foreach (var kvp in Model.ArmorChanges)
      {
        sum += kvp.Value;
      }
 
      var m = Model;
      m.SetArmor(Mathf.Clamp(Model.baseArmor + sum, 0, 99));
    }
 
    public virtual void FishCollected(FishAIView fv, bool harpooned = false)
    {
    }
 
    public virtual void PortalEnter()
    {
    }
 
    public virtual void SetSpeed(float newSpeed)
    {
      Model.speed = newSpeed;
    }
 
    public float GetSpeed()
    {
      return Model.speed;
    }
 
    /// <summary>
    /// Fires Die only when the health system reports dead and the model is not yet marked dead, so
    /// Die runs at most once per model.
    /// </summary>
    public bool CheckDeath()
    {
      if (Model.healthSystem.IsDead && !Model.IsDead)
      {
        var m = Model;
        m.Die();
        return true;
      }
 
      return false;
    }
 
    /// <summary>
    /// Raises one of the two model events on every call, not only when the state changes. Once the
    /// model is dead, this takes the safe branch whatever the percentage.
    /// </summary>
    public bool CheckCriticalHealth()
    {
      if (Model.healthSystem.Percentage <= Model.lowHealthPercentage && !Model.IsDead)
      {
        var m = Model;
        m.HealthIsLow();
        return true;
      }
 
      var m2 = Model;
      m2.HealthIsSafe();
      return false;
    }
 
    public void SetActive(bool isActive)
    {
      var m = Model;
      m.IsActive = isActive;
    }
 
    /// <summary>
    /// With AfterShotCancel set, overdrive is one-shot: this call returns true and clears
    /// UseOverdrive, so the next call returns false.
    /// </summary>
    public bool CheckForOverdrive()
    {
      var m = Model;
      if (m.UseOverdrive)
      {
        var m2 = Model;
        if (m2.AfterShotCancel)
        {
          var m3 = Model;
          m3.UseOverdrive = false;
        }
 
        return true;
      }
 
      return false;
    }
 
    public bool CheckForRage()
    {
      var m = Model;
      if (m.UseRage)
      {
        return true;
      }
 
      return false;
    }
 
    /// <summary>
    /// Stores the overdrive parameters on the model and enables it; CheckForOverdrive reads the
    /// enable and cancel flags.
    /// </summary>
    public void SetupOverdrive(float amplifier, float cooldown, bool aftershotcancel)
    {
      var m = Model;
      m.OverdriveAmplifier = amplifier;
      var m2 = Model;
      m2.OverdriveCooldown = cooldown;
      var m3 = Model;
      m3.UseOverdrive = true;
      var m4 = Model;
      m4.AfterShotCancel = aftershotcancel;
    }
 
    public void DeactivateOverdrive()
    {
      var m = Model;
      m.UseOverdrive = false;
    }
 
    /// <summary>
    /// Enables rage and stores its amplifier on the model; DeactivateRage turns it off.
    /// </summary>
    public void SetupRage(float amplifier, float duration)
    {
      var m = Model;
      m.RageAmplifier = amplifier;
      var m2 = Model;
      m2.UseRage = true;
    }
 
    public void DeactivateRage()
    {
      var m = Model;
      m.UseRage = false;
    }
 
    public void SetReflection(bool reflecting)
    {
      var m = Model;
      m.ReflectingBullets = reflecting;
    }
 
    public void SetBumpDamage(bool getsBumpDamage)
    {
      Model.takesBumpDamage = getsBumpDamage;
    }
    #endregion Boolean Stuff

    #region private functions
 
    /// <summary>
    /// Increments a per-variant kill stat, then unlocks achievements by actor type and variant. The
    /// key joins the enum name and variant name, e.g. Pirate with RED gives "PirateRED".
    /// </summary>
    private void UnlockKillAchievements()
    {
      var key = Model.myType + Model.AdditionalActorInfo.ToString();
      var stat = GameView.Instance.StatManager.Inventory.GetStatData(key);
      stat.Increment();
      // Pirate and PirateWarmachine share the same BLACK and RED pirate achievements.
      switch (Model.myType)
      {
        case ActorType.SecurityDrone:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.GOLD, "KILL_GOLD_DRONE");
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.SILVER, "KILL_SILVER_DRONE");
          break;
 
        case ActorType.GranariaPolice:
          GameView.Instance.AchievementManager.UnlockAchievementIfExists("KILL_POLICE");
          break;
 
        case ActorType.LargeFish:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.WHALE, "KILL_SMALL_WHALE");
          break;
 
        case ActorType.Pirate:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BLACK, "KILL_BLACK_PIRATE");
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.RED, "KILL_RED_PIRATE");
          break;
 
        case ActorType.PirateWarmachine:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BLACK, "KILL_BLACK_PIRATE");
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.RED, "KILL_RED_PIRATE");
          break;
 
        case ActorType.Fisher:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.TRADER, "KILL_TRADING_ZEPPELIN");
          break;
      }
      
      // The boss checks run for every actor type, since they depend only on the variant tag.
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS1, "DEFEAT_BOSS_1");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS2, "DEFEAT_BOSS_2");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS3, "DEFEAT_BOSS_3");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSSFINAL, "DEFEAT_BOSS_FINAL");
    }

    /// <summary>
    /// Unlocks the achievement only when the model's variant tag equals the given value.
    /// </summary>
    private void UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation additionalActorInformation, string id)
    {
      if (Model.AdditionalActorInfo == additionalActorInformation)
      {
        GameView.Instance.AchievementManager.UnlockAchievementIfExists(id);
      }  
    }
    #endregion private functions
  }
}
