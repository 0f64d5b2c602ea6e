/*
 * Tracks encyclopedia entries through one shared instance that keeps three lists: the current run,
 * the previous run and a global collection. Entries are added to and removed from the current
 * EncyRun, which stamps each added entry's harpooned flag. Merging appends the current run to the
 * global list, copies it into the last run and starts an empty run. CreateNewRun(true) has to run
 * before the other members, because both run objects start unset.
 */
using CydaNix;
using static Evdarel.Items.Loot;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Evdarel.Data
{
    public class Encyclopedia : NonMonoListener
    {
        /// <summary>
        /// The single shared instance, built once with the class and returned by Instance.
        /// </summary>
        private static readonly Encyclopedia _instance = new Encyclopedia();

        public enum EncyclopediaEntryLevelTriggers
        {
            // From lowest to highest threshold
            BASE = 1,
            VALUE = 3,
            DESC = 8,
            FULL = 20
        }

        private EncyRun _currentRun;
        private EncyRun _lastRun;
        private EncyclopediaList _globalEntries = new EncyclopediaList();

        public Encyclopedia()
        {
            this.RegisterGameState();
        }

        private void OnLoadHandler()
        {
        }

        /// <summary>
        /// Event Fired when a game state change occurs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">State of the new game state</param>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                case GameModel.State.Bubblemenu:
                    break;
            }
        }

        /// <summary>
        /// Replaces the current run with an empty one and drops the old run object. The last run is
        /// reset only when initalize is true, so ClearCurrentRun, which passes false, keeps the
        /// copy it has just made.
        /// </summary>
        public void CreateNewRun(bool initalize = false)
        {
            _currentRun = new EncyRun();
            if (initalize)
            {
                _lastRun = new EncyRun();
            }
        }

        public void AddEntry(IEncyclopediaEntry entry, bool harpooned=false)
        {
            _currentRun.AddEntry(entry, harpooned);
        }

        public void RemoveEntry(IEncyclopediaEntry entry)
        {
            _currentRun.RemoveEntry(entry);
        }

        public void RemoveLastEntry()
        {
            _currentRun.RemoveLastEntry();
        }

        public IEncyclopediaEntry RemoveRandomEntry()
        {
            return _currentRun.RemoveRandomEntry();
        }

        /// <summary>
        /// The global list is appended to before ClearCurrentRun empties the run; in the reverse
        /// order nothing would be merged. AddRange does no duplicate check, so an entry merged
        /// twice appears twice, and the same entry objects end up in both the global list and the
        /// last run.
        /// </summary>
        public void MergeCurrentRunIntoEncyclopedia()
        {
            _globalEntries.AddRange(this.CurrentRun);
            this.ClearCurrentRun();
        }

        /// <summary>
        /// The last run is emptied and refilled so it holds exactly the run that just ended. The
        /// old current list is cleared in place before it is replaced, so a list obtained earlier
        /// from CurrentRun ends up empty.
        /// </summary>
        public void ClearCurrentRun()
        {
            this._lastRun.Clear();
            this._lastRun.Entries.AddRange(this._currentRun.Entries);
            this._currentRun.Clear();
            this.CreateNewRun();
        }

        public static Encyclopedia Instance { get { return _instance; } }

        /// <summary>
        /// These return the live lists, not copies, so edits made through them change the runs
        /// directly.
        /// </summary>
        public EncyclopediaList CurrentRun { get { return _currentRun.Entries; } }
        public EncyclopediaList LastRun    { get { return _lastRun.Entries; } }

        public EncyclopediaList GlobalList { get { return _globalEntries; } }
    }

    public class EncyclopediaList : List<IEncyclopediaEntry>
    {
         
    }

    public static class EncyclopediaListExtension
    {
        /// <summary>
        /// Builds a new list of the entries whose runtime type is T or derives from or implements
        /// it, keeping their order; the source list is left unchanged.
        /// </summary>
        public static EncyclopediaList Filter<T>(this EncyclopediaList list)
        {
            var returnlist = new EncyclopediaList();
            foreach (var e in list)
            {
                if (e is T)
                {
                    returnlist.Add(e);
                }
            }
            return returnlist;
        }
    }


    public class EncyRun
    {
        private EncyclopediaList _entries;

        public EncyRun()
        {
            this._entries = new EncyclopediaList();
        }

        public void AddEntry(IEncyclopediaEntry entry, bool harpooned = false)
        {
            entry.SetHarpooned(harpooned);
            _entries.Add(entry);
        }

        public void RemoveEntry(IEncyclopediaEntry entry)
        {
            _entries.Remove(entry);
        }

        public IEncyclopediaEntry RemoveRandomEntry()
        {
            var index = CydaNix.Util.RealRandom.Next(0, _entries.Count - 1);
            var entry = _entries[index];
            _entries.RemoveAt(index);
            return entry;
        }

        public void RemoveLastEntry()
        {
            // Removes the most recently added entry; on an empty run RemoveAt(-1) throws
            // ArgumentOutOfRangeException.
            _entries.RemoveAt(_entries.Count - 1);
        }


        public void Clear()
        {
            _entries.Clear();
        }

        public EncyclopediaList Entries { get { return _entries; } }
    }

    [Serializable]
    public class SaveEncyclopediaEntry
    {
        public SaveEncyclopediaEntry(string entryType, string id, LootType lootType)
        {
            EntryType = entryType;
            ID = id;
            LootType = lootType;
        }

        public string EntryType { get; private set; }
        public string ID { get; private set; }
        public LootType LootType { get; private set; }
    }
}
