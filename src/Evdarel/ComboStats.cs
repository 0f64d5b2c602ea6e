/*
 * Records every kill in order as an actor type and recomputes the category counts by scanning that
 * list on each read. Only non-fish kills update the combo counter, but every kill, fish included,
 * moves the last-kill time that the next combo check compares against. ResetStats clears the list,
 * the combo and the time, and the constructor calls it so a new instance starts at zero.
 */
namespace Evdarel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class ComboStats
    {
        /// <summary>
        /// Kept in kill order; LastKill reads its final entry and the count properties all scan it.
        /// </summary>
        public List<ActorType> Kills;
        public int KillCount { get { return this.Kills.Count; } }
        /// <summary>
        /// Counts pirate and drone kills only; fish are left out.
        /// </summary>
        public int EnemyCount {  get { return this.PirateKillCount + this.DroneKillCOunt; } }
        public int FishKillCount { get { return this.Kills.Count(k => k.Equals(ActorType.SmallFish) || k.Equals(ActorType.MediumFish) || k.Equals(ActorType.LargeFish)); } }
        public int PirateKillCount { get { return this.Kills.Count(k => k.Equals(ActorType.Pirate) || k.Equals(ActorType.PirateWarmachine)); } }
        public int DroneKillCOunt { get { return this.Kills.Count(k => k.Equals(ActorType.SecurityDrone) || k.Equals(ActorType.SecurityEnforcer)); } }
        public int KillCombo { get; private set; }

        /// <summary>
        /// Needs at least one recorded kill: on an empty list the index is -1 and List throws.
        /// </summary>
        public ActorType LastKill { get { return this.Kills[this.Kills.Count - 1]; } }

        /// <summary>
        /// Time of the most recent kill of any type, fish included, used as the start of the 2-unit
        /// combo window.
        /// </summary>
        private float _lastKill;

        public ComboStats()
        {
            this.Kills = new List<ActorType>();
            this.ResetStats();
        }

        public void AddKill(ActorType victim, float killTime)
        {
            this.Kills.Add(victim);
            if (!(victim == ActorType.SmallFish || victim == ActorType.MediumFish || victim == ActorType.LargeFish))
            {
                // Fish kills skip the combo check but still update _lastKill below, so a fish kill
                // can keep the window open for the next enemy.
                this.CheckForCombo(killTime);
            }
            this._lastKill = killTime;
        }

        private void CheckForCombo(float killTime)
        {
            // Inclusive 2-unit window, e.g. last kill at 10.0: a kill at 11.5 or 12.0 raises the
            // combo, a kill at 12.5 resets it to 0. After a reset _lastKill is 0, so a first kill
            // at time 2 or earlier already counts.
            if (killTime <= this._lastKill + 2f)
            {
                this.KillCombo = this.KillCombo + 1;
            }
            else
            {
                this.KillCombo = 0;
            }
        }

        public void ResetStats()
        {
            this.Kills.Clear();
            this.KillCombo = 0;
            this._lastKill = 0f;
        }
    }
}
