/*
 * Moves and turns this object from one transform to another once Setup is called, and can then
 * parent it to the end transform. Setup resets the timer and sets inAction. Update advances the
 * timer, eases position and rotation along a smootherstep curve, and stops when the timer reaches
 * exactly 1.
 */
using UnityEngine;

namespace Evdarel
{
    public class GameObjectLerper : MonoListener
    {
        public bool inAction;
        public float movementspeed = 1f;

        public Transform startTransform;
        public Transform endTransform;
        private bool endParent;
        public float timer;

        void Start()
        {
            timer = 0;
        }

        // Update is called once per frame
        void Update()
        {
            if (inAction)
            {
                // At movementspeed 2 the move takes half a second. The clamp makes the last frame
                // land on exactly 1, so the equality test below can fire.
                timer += Time.deltaTime * movementspeed;
                timer = Mathf.Max(0, Mathf.Min(timer, 1));
                transform.position = Vector3.Lerp(startTransform.position, endTransform.position, RunSmootherStep(timer));
                transform.rotation = Quaternion.Lerp(startTransform.rotation, endTransform.rotation, RunSmootherStep(timer));

                if (timer == 1)
                {
                    inAction = false;
                    transform.position = endTransform.position;
                    transform.rotation = endTransform.rotation;
                    if (endParent)
                    {
                        transform.parent = endTransform;
                    }
                }
            }
        }

        private float RunSmootherStep(float t)
        {
            // Smootherstep 6t^5 - 15t^4 + 10t^3: at t 0.5 it gives 0.125 * (-6 + 10) = 0.5, with
            // zero slope at both ends.
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            return t;
        }

        public void Setup(Transform newStartTransform, Transform newEndTransform, bool parentOnEnd, float fastness)
        {
            timer = 0;
            movementspeed = fastness;
            startTransform = newStartTransform;
            endTransform = newEndTransform;
            endParent = parentOnEnd;
            inAction = true;
        }

    }
}
