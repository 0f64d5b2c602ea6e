/*
 * Ends the launch when an outside source sets both flags. Update clears them and calls
 * StopAnimation, with playerVisual hidden during that call.
 */
using UnityEngine;
using Evdarel;

namespace Evdarel
{
    public class LaunchAnimatorBridge : MonoBehaviour
    {

        public LaunchAnimationManager myLaunch;
        public GameObject playerVisual;


        public bool running;
        public bool finished;

        public LaunchAnimatorBridge()
        {
            //do nothing
        }

        public void Update()
        {
            if (running && finished)
            {
                if (playerVisual != null)
                {
                    playerVisual.SetActive(false);
                }

                // The flags are cleared before the stop, so one finish signal causes one
                // StopAnimation.
                running = false;
                finished = false;

                myLaunch.StopAnimation();
                if (playerVisual != null)
                {
                    playerVisual.SetActive(true);
                }
            }
        }
    }
}
