// Stand-in for Unity UI Extensions' CooldownButton: a press starts a cooldown that runs out over the loop's time.
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class CooldownButton : MonoBehaviour, IPointerDownHandler
    {
        public float CooldownTimeout;
        public float CooldownTimeElapsed { get; private set; }

        private bool cooldownActive;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!cooldownActive)
            {
                cooldownActive = true;
                CooldownTimeElapsed = 0f;
            }
        }

        private void Update()
        {
            if (!cooldownActive)
            {
                return;
            }

            CooldownTimeElapsed = Mathf.Min(CooldownTimeElapsed + Time.deltaTime, CooldownTimeout);
            cooldownActive = CooldownTimeElapsed < CooldownTimeout;
        }
    }
}
