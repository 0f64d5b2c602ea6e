/*
 * Boss model derived from AIModel, not PlaneAIModel: per-stage weapon names for four sides,
 * per-stage spawning flags and rates, and runtime flags for which sides fire.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class ZeppelinAIModel : AIModel
    {
        [Header("Boss Settings")]
        public bool isGameOverModel = false;
        public string[] weaponStagesFront;
        public string[] weaponStagesBack;
        public string[] weaponStagesLeft;
        public string[] weaponStagesRight;

        public bool[] spawningForStages;
        public int[] spawnRatesForStages;

        public bool ShootFront { get; set; }
        public bool ShootRight { get; set; }
        public bool ShootLeft { get; set; }
        public bool ShootBack { get; set; }

    }
}
