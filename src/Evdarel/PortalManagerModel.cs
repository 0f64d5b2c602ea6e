/*
 * A serializable data holder for a portal: the story panel to show and its PlayerSettings key, the
 * actor types excluded during a rise, a tutorial flag, a safety check interval and the save
 * distance bounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    [Serializable]
    public class PortalManagerModel : BaseModel
    {
        public StoryPanelTypeEnum StoryToShow;
        public PlayerSettings.PPKEY_STORY_SCREENS PPKEY;

        [Header("Rise")]
        public ActorType[] ExcludeActorTypes;
        internal bool targetIsPlayer;

        public bool IsTutorialPortal;

        /// <summary>
        /// Internal fields are not serialized by Unity, so these keep their initial values of 60
        /// and 80 and do not appear in the Inspector.
        /// </summary>
        internal float portalSaveDistanceMin = 60f;
        internal float portalSaveDistanceMax = 80f;

        public float SafetyCheckInterval = 1f;
    }
}
