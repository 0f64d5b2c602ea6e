/*
 * Keeps a mission's started, found and finished state and passes it to the MicroMissionTracker.
 * Ini must run first, so the mission knows its layer and has its saved flags back. EnterMission
 * and FinishMission then store the flags. The enter and exit events are static, so one listener
 * hears every mission.
 */
using System;
using UnityEngine;

namespace Evdarel.MicroMissions
{
    // Base of the missions placed in a level: entering shows the mission, finishing spawns the
    // reward and is kept by the MicroMissionTracker.
    public abstract class StandardMicroMission : MonoBehaviour, IMicroMission
    {
        public static event Action<IMicroMission> OnMissionEnter;
        public static event Action<IMicroMission> OnMissionExit;

        [SerializeField] private string missionTitleKey;
        [SerializeField] private string missionDescriptionKey;
        [SerializeField] private MMRequirements requirements;
        [SerializeField] private Transform rewardPrefab;
        public AudioSource AudioSrcObject;

        public string MissionTitle { get { return GameView.Instance.LanguageManager.Get(missionTitleKey); } }
        public string MissionDescription { get { return GameView.Instance.LanguageManager.Get(missionDescriptionKey); } }
        public MMRequirements Requirements { get { return requirements; } }
        public bool MissionStarted { get; private set; }
        public bool MissionFinished { get; set; }
        public bool MissionFound { get; set; }
        public int SkyLayer { get; private set; }
        /// <summary>
        /// The GameObject's name is part of the key the tracker saves by, so renaming the object in
        /// the scene detaches it from its saved progress.
        /// </summary>
        public string MissionName { get { return gameObject.name; } }

        public abstract Vector3 GetRewardSpawnPos();

        public virtual void Awake()
        {
        }

        // Called by the level with its layer; the tracker restores what the save holds.
        public void Ini(int layer)
        {
            SkyLayer = layer;
            MicroMissionTracker.Instance.Register(this);
        }

        public void EnterMission()
        {
            // Being found is stored at once, before listeners hear of the entry.
            MissionFound = true;
            MicroMissionTracker.Instance.Store(this);
            if (OnMissionEnter != null) OnMissionEnter(this);
        }

        public void InitiateMission()
        {
            MissionStarted = true;
        }

        public void ExitMission()
        {
            MissionStarted = false;
            if (OnMissionExit != null) OnMissionExit(this);
        }

        public virtual void FinishMission(bool dontSpawnGoodie = false)
        {
            // The reward spawns only on the first finish known in memory, so a mission restored as
            // finished from the save spawns nothing.
            bool firstTime = !MissionFinished;
            MissionFinished = true;
            MissionFound = true;
            MicroMissionTracker.Instance.Store(this);
            if (firstTime && !dontSpawnGoodie && rewardPrefab != null)
            {
                Instantiate(rewardPrefab, GetRewardSpawnPos(), Quaternion.identity);
            }
            // Finishing always ends with ExitMission, so the exit event fires after the state is
            // stored.
            ExitMission();
        }

        public virtual void ResetMission(bool resetStats = false)
        {
            MissionStarted = false;
            // Without resetStats only the running state is dropped, and found and finished stay as
            // they were.
            if (resetStats)
            {
                MissionFinished = false;
                MissionFound = false;
            }
        }
    }
}
