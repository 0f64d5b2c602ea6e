/*
 * Decides from the dive mode and the player's height whether a descent has reached its end or
 * fallen past the island, and records the mode together with its start time.
 */
using UnityEngine;

namespace Evdarel
{
    public class DiveManagerController : BaseController<DiveManagerModel>
    {
        float closestPos = float.PositiveInfinity;   

        public void SetStartPos(Vector3 startPos)
        {
            Model.StartPos = startPos;
        }
        public bool CheckForEnd(Vector3 currentPos)
        {
            bool res = false;

            if (Model.diveMode == DiveManagerModel.DiveMode.CRASH)
            {
                res = false;
            }
            else
            {

                // In DIVE mode the end is reached within 50 units above endPos.y; with endPos.y at
                // 100, any height of 150 or less counts.
                res = currentPos.y <= Model.endPos.y + 50;
            }

            return res;
        }

        public bool CheckForIslandMiss(Vector3 currentPos)
        {
            bool res = false;

            if (Model.diveMode == DiveManagerModel.DiveMode.CRASH)
            {
                // A crash counts as a miss only after falling more than 610 units below endPos.y,
                // e.g. below -510 when endPos.y is 100.
                if (currentPos.y < Model.endPos.y - 610)
                {
                    res = true;
                }
            }

            return res;
        }

        public void SetMode(DiveManagerModel.DiveMode mode, float time)
        {
            Model.TimeCrashStarted = time;
            Model.diveMode = mode;
        }
    }
}
