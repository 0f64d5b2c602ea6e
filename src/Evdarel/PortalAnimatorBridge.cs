/*
 * Each frame, while the game is in LEVEL or LEVEL_RISE, it checks whether both running and
 * finished are set. If so, it clears both, stops the Animation and calls the portal's
 * StopAnimation and then CheckForSafety. In other states the flags stay set until one of these
 * states returns. The flags are public and are not set anywhere in this class.
 */
using UnityEngine;

namespace Evdarel
{
    public class PortalAnimatorBridge : MonoBehaviour
    {
        public PortalManagerView myPortal;
        public bool running;
        public bool finished;
        private Animation _anim;

        void Awake()
        {
            _anim = GetComponent<Animation>();
        }

        public void Update()
        {
            if(GameView.Instance == null)
            {
                return;
            }

            var sameState = (GameView.Instance.CurrentState == GameModel.State.LEVEL ||
                             GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE);

            if (!sameState)
            {
                return;
            }

            if (running && finished)
            {
                // Clearing the flags first makes the stop sequence run once for each time both are
                // set.
                running = false;
                finished = false;

                _anim.Stop();
                myPortal.StopAnimation();
                myPortal.CheckForSafety();
            }
        }
    }
}
