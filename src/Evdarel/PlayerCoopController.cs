/*
 * Routes a co-op actor's gameplay events into its PlayerCoopModel: portal entry, fish pickup,
 * collision damage and attack damage. OnCollision and GotAttackedBy both pass through dealDamage,
 * which scales the hit by armor, lowers the health system and spawns a damage number. It then
 * re-evaluates the model's low-health and death state. A kill is reported only on the call where
 * health first reads dead. GotAttackedBy then gives a player attacker stats, achievements and an
 * encyclopedia entry, or makes a non-player attacker clear its queue.
 */
using Evdarel.Achievements.Framework.Manager.Extensions;
using UnityEngine;

namespace Evdarel {
  public class PlayerCoopController : BaseController<PlayerCoopModel> {

    public void PortalEnter() {
      Model.PortalEnter();
    }
    public void FishCollected(FishAIView fv, bool harpooned = false) {
      Data.Encyclopedia.Instance.AddEntry(fv.EncyclopediaFish, harpooned);
      Model.FishCollected(fv.FishWorth);
    }

    public bool DealDamage(float dmg, Rigidbody rigidbody) {
      return dealDamage(dmg, rigidbody);
    }
    /// <summary>
    /// overrideInvulnerability lets GotAttackedBy hit an invulnerable actor; DealDamage and
    /// OnCollision never set it. The health checks run even when no damage was applied, and the
    /// result is true only when this call caused the death.
    /// </summary>
    private bool dealDamage(float dmg, Rigidbody rigidbody, bool overrideInvulnerability = false) {
      if (!Model.IsInvulnerable || overrideInvulnerability) {
        // Armor is a percentage reduction: armor 25 and dmg 40 give 0.75 * 40 = 30. Armor above
        // 100 gives a negative value, which Max clamps to 0 so a hit never heals.
        float dmgToTake = Mathf.Max(0f, ((100f - Model.CurrentArmor) / 100f) * dmg);
        Model.healthSystem.Health -= dmgToTake;

        DamageNumberParticles.Instance.Spawn(dmgToTake, rigidbody.position, rigidbody.velocity);
      }
      CheckCriticalHealth();
      return CheckDeath();
    }

    public bool CheckDeath() {
      // This is true only while the health system reports dead but the model does not yet. That
      // lets callers read true as "this hit killed it" and grant kill rewards once.
      if (Model.healthSystem.IsDead && !Model.IsDead) {
        Model.Die();
        return true;
      }
      return false;
    }

    public bool CheckCriticalHealth() {
      // Runs after every damage attempt, so the model hears HealthIsLow or HealthIsSafe on each
      // hit. A dead model always takes the safe branch.
      if (Model.healthSystem.Percentage <= Model.lowHealthPercentage && !Model.IsDead) {
        Model.HealthIsLow();
        return true;
      } else {
        Model.HealthIsSafe();
        return false;
      }
    }

    public void OnCollision(Collision collision, Rigidbody rigidbody, bool isHooked) {
      if(GameView.Instance.InvincibleCheat){
        return;
      }
      // Damage sources override in order: a sky actor's value, then a fish model's, then the +10
      // hook bonus, and last a mink whale's RamDamage, which replaces everything including that
      // bonus. Example: a hooked fish with collision damage 5 gives 15, but a mink whale gives
      // only its RamDamage.
      float damage = Model.DefaultCollisionDamage;

      ISkyActorView skyactorview = collision.gameObject.GetComponentInChildren<ISkyActorView>();
      if (skyactorview != null) {
        damage = skyactorview.DealingCollisionDamage;
      }

      FishAIView fishView = collision.gameObject.GetComponent<FishAIView>();
      if (fishView != null) {
        damage = fishView.Model.DefaultCollisionDamage;
      }

      if (isHooked) {
        damage += 10f;
      }

      MinkWhaleController minkWhaleController = collision.gameObject.GetComponentInChildren<MinkWhaleController>();
      if (minkWhaleController != null) {
        damage = minkWhaleController.RamDamage;
      }

      if (Model.takesBumpDamage) {
        dealDamage(damage, rigidbody, false);
      }
    }

    public void GotAttackedBy(ISkyActorView attacker, float damage, Rigidbody rigidbody, bool overrideInvulnerability = false) {

      if(GameView.Instance.InvincibleCheat){
        return;
      }

      bool killed = dealDamage(damage, rigidbody, overrideInvulnerability);
      if (!killed) {
        return;
      }

      // A Player-typed attacker is cast to PlayerView to record the kill against the victim's
      // type.
      if (attacker != null && attacker.ActorType == ActorType.Player) {
        UnlockKillAchievements();
        PlayerView pv = attacker as PlayerView;
        pv.AddKillStat(Model.myType);
        // Only victim types whose enum value is above 4 get an encyclopedia entry, with the model
        // itself passed as the entry.
        if ((int)Model.myType > 4) {
          Data.Encyclopedia.Instance.AddEntry(Model as Data.IEncyclopediaEnemyEntry);
        }

      } else {

        // Reached when the attacker is null or not a player. A non-player attacker that killed a
        // non-player victim clears its queue.
        if (Model.myType != ActorType.Player && attacker != null) {
          attacker.ClearQueue();
        }
      }
    }

    private void UnlockKillAchievements() {
      // The stat key joins the two enum names; for example, SecurityDrone with GOLD gives
      // "SecurityDroneGOLD".
      string id = this.Model.myType + this.Model.AdditionalActorInfo.ToString();
      GameView.Instance.StatManager.Inventory.GetStatData(id, true).Increment(1);
      switch (this.Model.myType) {
        case ActorType.SecurityDrone:
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.GOLD, "KILL_GOLD_DRONE");
          UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.SILVER, "KILL_SILVER_DRONE");
          break;
        case ActorType.GranariaPolice:
          AchievementManagerExtensions.UnlockAchievementIfExists(GameView.Instance.AchievementManager, "KILL_POLICE");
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
      // Boss achievements are checked for every victim type, after the type-specific ones.
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS1, "DEFEAT_BOSS_1");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS2, "DEFEAT_BOSS_2");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSS3, "DEFEAT_BOSS_3");
      UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation.BOSSFINAL, "DEFEAT_BOSS_FINAL");
    }

    private void UnlockAchievementIfHasAdditionalActorInformation(SkyActorModel.AdditionalActorInformation additionalActorInformation, string id) {
      if (this.Model.AdditionalActorInfo == additionalActorInformation) {
        GameView.Instance.AchievementManager.UnlockAchievementIfExists(id);
      }
    }
  }
}
