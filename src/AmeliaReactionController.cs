using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.Data;
using static Evdarel.Items.Loot;
using UnityEngine;

/// <summary>
/// One instance per candidate reaction. Among all instances whose condition holds, the one with the
/// highest weight plays its animation.
/// </summary>
public class AmeliaReactionController : MonoBehaviour
{
    public enum ConditionEnum
    {
        MONEY,
        FISHES,
        CRAFTABLES,
        BOSSES,
        CRASH_DEATH
    }

    public enum ConditionOperatorEnum
    {
        GREATERTHAN,
        LOWERTHAN
    }

    /// <summary>
    /// Every instance adds itself in Awake, so selection can compare all candidates.
    /// </summary>
    public static List<AmeliaReactionController> AllARC;

    public Animator MyAnimator;

    private int moneyAmount;
    private int fishAmount;
    private int craftablesAmount;
    private int defeatedBossed;
    public bool OnCrash;
    private bool wasCrash;

    public bool OnDeath;
    private bool wasDeath;

    public ConditionEnum Condition;
    public ConditionOperatorEnum ConditionOperator;

    public int Threshhold =1 ;
    private bool conditionMet;
    public string TargetStateString;

    public float Weight;

    // Shared by all instances, so the first to reach the workshop selects for all of them.
    private static bool evaluated;

    void Awake()
    {
        if (AllARC == null)
        {
            AllARC = new List<AmeliaReactionController>();
        }
        AllARC.Add(this);

        Evdarel.GameModel.AddOnGameStateChanged(this.onGameStateChanged);
    }

    void OnDestroy()
    {
        Evdarel.GameModel.RemoveOnGameStateChanged(this.onGameStateChanged);
    }

    void onGameStateChanged(object sender, EventArgs<Evdarel.GameModel.State> e)
    {
        switch (e.Value)
        {
            // A new run clears the crash and death flags carried over from the previous run, and lets the
            // workshop after it react again.
            case Evdarel.GameModel.State.LEVEL_RISE:
                // reset
                wasDeath = false;
                wasCrash = false;
                evaluated = false;
                break;
            case Evdarel.GameModel.State.GAME_OVER:
                wasDeath = true;
                break;
        }

        switch (e.Value)
        {
            // Reaching the workshop ends a run, so the last run's totals are counted and a
            // reaction is chosen.
            case Evdarel.GameModel.State.WORKSHOP:
                this.Check();
                break;
            case Evdarel.GameModel.State.CRASH_HOME:
                wasCrash = true;
                break;

        }

    }

    void Check()
    {
        CheckLastRun();
        checkCondition();

        evaluateCondition();
        
    }


    /// <summary>
    /// Money and craftables both come from pickup entries. The count methods split them by loot
    /// type.
    /// </summary>
    public void CheckLastRun()
    {
        List<Evdarel.Data.IEncyclopediaEntry> money = Evdarel.Data.Encyclopedia.Instance.LastRun.Filter<Evdarel.Data.IEncyclopediaPickupEntry>().ToList<Evdarel.Data.IEncyclopediaEntry>();
        List<Evdarel.Data.IEncyclopediaEntry> craftables = Evdarel.Data.Encyclopedia.Instance.LastRun.Filter<Evdarel.Data.IEncyclopediaPickupEntry>().ToList<Evdarel.Data.IEncyclopediaEntry>(); ;
        List<Evdarel.Data.IEncyclopediaEntry> fishes = Evdarel.Data.Encyclopedia.Instance.LastRun.Filter<Evdarel.Data.IEncyclopediaFishEntry>().ToList<Evdarel.Data.IEncyclopediaEntry>();
        List<Evdarel.Data.IEncyclopediaEntry> bosses = Evdarel.Data.Encyclopedia.Instance.LastRun.Filter<Evdarel.Data.IEncyclopediaBossEntry>().ToList<Evdarel.Data.IEncyclopediaEntry>();


        moneyAmount = countMoney(money);
        fishAmount = countFishes(fishes);
        defeatedBossed = countBosses(bosses);
        craftablesAmount = countCraftable(craftables);
    }


    /// <summary>
    /// Counts pickup entries of type MONEY, one per entry, rather than adding up their values.
    /// </summary>
    int countMoney(List<Evdarel.Data.IEncyclopediaEntry> entries)
    {
        int amt = 0;
        foreach (Evdarel.Data.IEncyclopediaEntry entry in entries)
        {
            Evdarel.Data.IEncyclopediaPickupEntry currEntry = entry as Evdarel.Data.IEncyclopediaPickupEntry;
            if (currEntry.GetLootType() == LootType.MONEY)
                amt++;
        }

        return amt;
    }

    int countFishes(List<Evdarel.Data.IEncyclopediaEntry> entries)
    {
        return entries.Count();
    }

    int countBosses(List<Evdarel.Data.IEncyclopediaEntry> entries)
    {
        return entries.Count();

    }

    void checkCondition()
    {
        int conditionValue = 0;
        switch (Condition)
        {
            case ConditionEnum.FISHES:
                conditionValue = this.fishAmount;
                break;
            case ConditionEnum.MONEY:
                conditionValue = this.moneyAmount;
                break;
            case ConditionEnum.CRAFTABLES:
                conditionValue = this.craftablesAmount;
                break;
            case ConditionEnum.BOSSES:
                conditionValue = this.defeatedBossed;
                break;
            case ConditionEnum.CRASH_DEATH:
                // A matching crash or death sets conditionMet and returns before the operator
                // check. Otherwise conditionValue stays 0 and the operator still applies, so
                // LOWERTHAN with Threshhold 1 gives true.
                if( this.OnCrash)
                {
                    if (wasCrash)
                    {
                        conditionMet = true;
                        return;
                    }
                }

                if (this.OnDeath)
                {
                    if (wasDeath)
                    {
                        conditionMet = true;
                        return;
                    }
                }



                break;
        }

        // Both comparisons are strict, so GREATERTHAN with Threshhold 1 needs a count of at least
        // 2.
        switch (ConditionOperator)
        {
            case ConditionOperatorEnum.GREATERTHAN:
                if (conditionValue > Threshhold)
                    conditionMet = true;
                else
                    conditionMet = false;
                break;
            case ConditionOperatorEnum.LOWERTHAN:
                if (conditionValue < Threshhold)
                    conditionMet = true;
                else
                    conditionMet = false;
                break;
        }
    }

    void evaluateConditions()
    {
        if (AmeliaReactionController.AllARC.Count > 0)
            AmeliaReactionController.AllARC.FirstOrDefault<AmeliaReactionController>().evaluateCondition();
    }

    void evaluateCondition()
    {
        // Selection runs once, until a new run's LEVEL_RISE resets evaluated.
        if (evaluated)
            return;

        evaluated = true;

        float currWeight = 0;
        AmeliaReactionController currARC = null;

        foreach (AmeliaReactionController arc in AmeliaReactionController.AllARC)
        {
            // Every candidate's condition is counted now, not left from the last visit.
            arc.CheckLastRun();
            arc.checkCondition();
            if (arc.conditionMet)
            {
                // Because the comparison is strict, a tie keeps the earlier-registered instance,
                // and a weight of 0 or less is never chosen.
                if (arc.Weight > currWeight)
                {
                    currARC = arc;
                    currWeight = arc.Weight;
                }
            }
                
        }

        if (currARC != null)
            currARC.DoReaction();
        
    }


    public void DoReaction()
    {
        // Fades over half the state length on layer 0, starting the target state from its
        // beginning.
        this.MyAnimator.CrossFade(this.TargetStateString, 0.5f, 0, 0f);
    }

    int countCraftable(List<Evdarel.Data.IEncyclopediaEntry> entries)
    {
        int amt = 0;
        foreach (Evdarel.Data.IEncyclopediaEntry entry in entries)
        {
            Evdarel.Data.IEncyclopediaPickupEntry currEntry = entry as Evdarel.Data.IEncyclopediaPickupEntry;
            if (currEntry.GetLootType() == LootType.ITEM_FULLITEM)
                amt++;
        }

        return amt;
    }

}
