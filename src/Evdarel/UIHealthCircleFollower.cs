/*
 * SetUp ties the circle to a target transform and its actor, scales it, stores the ring thickness
 * and padding, and draws the colour and fill once. After that, the circle moves to the target
 * every LateUpdate. Its look is refreshed only when OnHealthChanged or UpdateColorScheme is
 * called.
 */
using Actors.ActionAI;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    // The health circle that follows an actor: its fill is the actor's share of health, its
    // colour tells hostile actors apart.
    public class UIHealthCircleFollower : MonoBehaviour
    {
        public Image healthImage;
        public Color neutralColor = Color.white;
        public Color hostileColor = Color.red;

        private Transform target;
        private ISkyActorView actor;

        public float Thickness { get; private set; }
        public float SegmentPadding { get; private set; }

        public void SetUp(Transform target, float size, float thickness, float segmentPadding)
        {
            this.target = target;
            // A target without an ISkyActorView leaves the actor null, so the fill is never
            // updated and the colour stays neutral.
            actor = target.GetComponent<ISkyActorView>();
            // Size scales the whole circle evenly on all axes.
            transform.localScale = Vector3.one * size;
            Thickness = thickness;
            SegmentPadding = segmentPadding;
            UpdateColorScheme();
            OnHealthChanged();
        }

        public void OnHealthChanged()
        {
            // Requiring MaxHealth above zero guards the division against a zero or negative
            // maximum.
            if (healthImage != null && actor != null && actor.MaxHealth > 0)
            {
                healthImage.fillAmount = actor.CurrentHealth / actor.MaxHealth;
            }
        }

        public void UpdateColorScheme()
        {
            if (healthImage == null) return;
            var aiActor = actor as AISkyActor;
            // Only an AISkyActor marked hostile gets the hostile colour. Every other actor, and a
            // missing one, gets the neutral colour.
            healthImage.color = aiActor != null && aiActor.IsHostile ? hostileColor : neutralColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        void LateUpdate()
        {
            // Following the target in LateUpdate uses its position after it has moved this frame.
            // A destroyed target leaves the circle where it last was.
            if (target != null)
            {
                transform.position = target.position;
            }
        }
    }
}
