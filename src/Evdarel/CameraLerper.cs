/*
 * Moves and rotates the object from its pose at the moment StartLerp is called to a target pose.
 * Each frame it advances a timer clamped to 0..1 and eases it with a smootherstep curve. When the
 * timer reaches 1, it snaps exactly onto the target and stops.
 */
using UnityEngine;
namespace Evdarel
{
    public class CameraLerper : Evdarel.MonoListener
    {
        public Vector3 startPosition;
        public Vector3 endPosition;


        public float movementspeed = 1f;
        public bool inAction = false;
        public Quaternion startRotation;
        public Quaternion endRotation;
        public float timer;

        // Use this for initialization
        void Start()
        {
            timer = 0f;
        }

        // Update is called once per frame
        void Update()
        {
            if (inAction)
            {
                // movementspeed is a rate and not a duration; StartLerp stores its duration
                // argument here, so a value of 2 finishes in half a second.
                timer += Time.deltaTime * movementspeed;
                timer = Mathf.Max(0f, Mathf.Min(timer, 1f));
                transform.position = Vector3.Lerp(startPosition, endPosition, RunSmootherStep(timer));
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, RunSmootherStep(timer));

                // The clamp above is what makes this exact comparison with 1 reachable.
                if (timer == 1f)
                {
                    inAction = false;
                    transform.position = endPosition;
                    transform.rotation = endRotation;
                }
            }
        }

        float RunSmootherStep(float t)
        {
            // Computes 6t^5 - 15t^4 + 10t^3. It maps 0 to 0, 0.5 to 0.5 and 1 to 1, and its slope
            // is zero at both ends.
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            return t;
        }

        public void StartLerp(Vector3 where, Quaternion lookingAt, float duration)
        {
            timer = 0f;
            movementspeed = duration;
            endPosition = where;
            endRotation = lookingAt;
            startPosition = transform.position;
            startRotation = transform.rotation;
            inAction = true;
        }
    }
}
