using Evdarel;
using UnityEngine;

namespace Evdarel.GameState
{
    /// <summary>
    /// Hides a layer object once the player has climbed far enough above it during level rise.
    /// </summary>
    public class LayerDeactivator : MonoListener
    {
        private float _height;

        private void Awake()
        {
            RegisterGameState();
            // Height is captured once in Awake, so the object must not move vertically afterwards.
            _height = transform.position.y;
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {

            if ((e.Value != GameModel.State.LEVEL_RISE && e.Value != GameModel.State.DIVE) ||
                !gameObject.activeInHierarchy)
                return;

            // overall LEVEL_Y_INTERVAL could be implemented to be dynamic... then this part would change
            float checkHeight = e.Value != GameModel.State.DIVE ? (GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval) : float.MaxValue;

            //just disable of the layer is 100 ahead..
            gameObject.SetActive((_height > checkHeight - 100));
        }
    }
}
