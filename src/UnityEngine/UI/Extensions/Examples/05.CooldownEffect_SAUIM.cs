/*
 * Each frame, sets a soft-mask cutoff from a cooldown button's progress, so the masked graphic
 * follows the cooldown. Start logs an error when no button is assigned and caches the mask
 * component.
 */
using UnityEngine;
using UnityEngine.UI.Extensions.Examples;

namespace UnityEngine.UI.Extensions.Examples
{
    [RequireComponent(typeof(SoftMaskScript))]
    public class CooldownEffect_SAUIM : MonoBehaviour
    {
        public CooldownButton cooldown;

        private SoftMaskScript sauim;

        // Use this for initialization
        void Start()
        {
            if (cooldown == null)
                Debug.LogError("Missing Cooldown Button assignment");
            sauim = GetComponent<SoftMaskScript>();
        }

        // Update is called once per frame
        void Update()
        {
            // Elapsed time over timeout: 2 of 4 seconds gives 0.5. Mathf.Lerp clamps the ratio
            // into 0..1.
            sauim.CutOff = Mathf.Lerp(0, 1f, cooldown.CooldownTimeElapsed / cooldown.CooldownTimeout);
        }
    }
}
