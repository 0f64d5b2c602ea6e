/*
 * Holds one save record per mission, keyed by sky layer and mission name, plus the live missions
 * of the loaded level. Registering a mission copies its saved finished and found flags onto it.
 * Store copies the mission's current flags back into its record. The save system reads and writes
 * those records through the property marked Save.
 */
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Attributes;
using JetBrains.Annotations;

namespace Evdarel.MicroMissions
{
    // Keeps which missions of which sky layer were found and finished, in the save.
    public class MicroMissionTracker : ISaveable
    {
        private readonly Dictionary<string, MicroMissionSaveItem> items = new Dictionary<string, MicroMissionSaveItem>();
        private readonly List<StandardMicroMission> missions = new List<StandardMicroMission>();

        public MicroMissionTracker()
        {
            // The tracker registers itself under the Micromissions save type as soon as it is
            // built.
            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SaveTypes.Micromissions, this);
        }

        public static MicroMissionTracker Instance
        {
            get { return GameView.Instance.MicroMissionTracker; }
        }

        public string UniqueIdentifier
        {
            // The identifier is the class name, and the setter ignores any value assigned to it.
            get { return GetType().Name; }
            set { }
        }

        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            // Saved data is returned unchanged, whatever the versions.
            return data;
        }

        [Save]
        [UsedImplicitly]
        private MicroMissionSaveItem[] SaveSystem_MicroMissions
        {
            get { return items.Values.ToArray(); }
            set
            {
                // Loading replaces all records. A later record with the same layer and name
                // overwrites an earlier one.
                items.Clear();
                foreach (var item in value)
                {
                    items[Key(item.SkyLayer, item.MissionName)] = item;
                }
            }
        }

        private static string Key(int layer, string name)
        {
            // Layer 2 and the name "Gate" give the key "2:Gate".
            return layer + ":" + name;
        }

        public void Register(StandardMicroMission mission)
        {
            // Destroyed missions compare equal to null through Unity's == operator, so they are
            // dropped before the new mission is added.
            missions.RemoveAll(m => m == null);
            if (!missions.Contains(mission)) missions.Add(mission);
            MicroMissionSaveItem item;
            // A mission without a saved record keeps its own flags.
            if (items.TryGetValue(Key(mission.SkyLayer, mission.MissionName), out item))
            {
                mission.MissionFinished = item.Finished;
                mission.MissionFound = item.Found;
            }
        }

        public void Store(StandardMicroMission mission)
        {
            items[Key(mission.SkyLayer, mission.MissionName)] = new MicroMissionSaveItem(mission.MissionName, mission.SkyLayer, mission.MissionFinished, mission.MissionFound);
        }

        // After a death only the running missions restart; a full reset forgets every result.
        public void ResetMissionProgress(bool resetAll)
        {
            // Destroyed missions are dropped first so ResetMission is never called on one.
            missions.RemoveAll(m => m == null);
            foreach (var mission in missions)
            {
                mission.ResetMission(resetAll);
            }
            // The records are cleared only after the missions have reset, so afterwards
            // GetTextProgress counts live missions alone.
            if (resetAll) items.Clear();
        }

        // Finished and known missions of a layer, e.g. "1/3".
        public string GetTextProgress(int layer)
        {
            // The total joins saved names with live missions of the layer, so each mission counts
            // once whether or not it has been stored yet.
            var names = new HashSet<string>(items.Values.Where(i => i.SkyLayer == layer).Select(i => i.MissionName));
            foreach (var mission in missions)
            {
                if (mission != null && mission.SkyLayer == layer) names.Add(mission.MissionName);
            }
            // Only stored records count as finished. Records A (finished) and B (not finished),
            // plus a live mission C never stored, give "1/3".
            int finished = items.Values.Count(i => i.SkyLayer == layer && i.Finished);
            return finished + "/" + names.Count;
        }
    }
}
