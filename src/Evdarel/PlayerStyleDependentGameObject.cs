using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Activates Target only while the current play style is in AllowedPlayerStyles.
    /// </summary>
    public class PlayerStyleDependentGameObject : MonoBehaviour
    {
        public List<PlayerStyleEnum> AllowedPlayerStyles;
        public GameObject Target;

        private void Awake()
        {
            // Without an explicit target the component toggles its own object; if that object is
            // deactivated, OnEnable rechecks when it is reactivated.
            if (Target == null)
            {
                Target = gameObject;
            }

            // Subscribed in Awake, which runs before OnEnable may deactivate the object (Start would
            // then never run), and removed only in OnDestroy, so style changes are still received
            // while the object is inactive.
            PlayerStyle.OnPlayerStyleChanged += onPlayerStyleChanged;
        }

        private void OnDestroy()
        {
            PlayerStyle.OnPlayerStyleChanged -= onPlayerStyleChanged;
        }

        private void OnEnable()
        {
            // Rechecks on every enable because changes may have been applied while it was
            // inactive.
            checkState(GameView.Instance.Style.CurrentPlayerStyle);
        }

        private void onPlayerStyleChanged(PlayerStyleEnum newStyle)
        {
            checkState(newStyle);
        }

        private void checkState(PlayerStyleEnum newStyle)
        {
            if (AllowedPlayerStyles.Contains(newStyle))
            {
                Target.SetActive(true);
            }
            else
            {
                Target.SetActive(false);
            }
        }
    }
}
