using UnityEngine;

namespace Evdarel.Audio
{
    public partial class AudioManager
    {
        // Layers count from 1; layers past the last snapshot keep the last one.
        private void transitionToSpecificLevelSnap(int layer)
        {
            if (levelSnapshots == null || levelSnapshots.Length == 0)
            {
                return;
            }
            levelSnapshots[Mathf.Clamp(layer - 1, 0, levelSnapshots.Length - 1)].TransitionTo(1.0f);
        }
    }
}
