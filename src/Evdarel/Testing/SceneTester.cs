/*
 * Debug actions for a scene: hiding and showing cloud systems, other canvases and an assigned
 * environment object, killing every AISkyActor and FishAIView, and pausing time. The two cached
 * toggles apply the inverse of their flag, then flip it.
 */
using System.Linq;

using Actors.ActionAI;

using Evdarel.Cloudicles;

using UnityEngine;

namespace Evdarel.Testing
{
    public class SceneTester : MonoBehaviour
    {
        [SerializeField]
        private GameObject _environmentObject;

        private CloudiclesSystem[] _cloudicles;

        private Canvas[] _canvases;

        private bool _cloudiclesOn = true;
        private bool _canvasesOn = true;

        #region Scene Editing

        public void ToggleCloudicles()
        {
            if (_cloudiclesOn)
            {
                // Searched only while shown, as FindObjectsOfType skips inactive objects; showing
                // them again reuses the array found when they were hidden.
                _cloudicles = FindObjectsOfType<CloudiclesSystem>();
            }

            for (int i = _cloudicles.Length - 1; i >= 0; i--)
            {
                _cloudicles[i].gameObject.SetActive(!_cloudiclesOn);
            }
            _cloudiclesOn = !_cloudiclesOn;
        }

        public void ToggleEnvironment()
        {
            if (_environmentObject != null)
            {
                _environmentObject.SetActive(!_environmentObject.activeSelf);
            }
        }

        public void ToggleCanvases()
        {
            //  Auto-detect once
            if (_canvases == null)
            {
                // Leaves out the canvas this tester sits under so its own controls stay visible;
                // canvases created later are never picked up.
                _canvases = FindObjectsOfType<Canvas>().Where(c => c != GetComponentInParent<Canvas>()).ToArray();
            }

            for (int i = _canvases.Length - 1; i >= 0; i--)
            {
                _canvases[i].gameObject.SetActive(!_canvasesOn);
            }
            _canvasesOn = !_canvasesOn;
        }

        #endregion

        #region Entities

        public void KillActors()
        {
            AISkyActor[] actors = FindObjectsOfType<AISkyActor>();

            for (int i = actors.Length - 1; i >= 0; i--)
            {
                // Damage equals MaxHealth, with a null attacker.
                actors[i].GotAttackedBy(null, actors[i].MaxHealth, true);
            }
        }

        public void KillFishes()
        {
            FishAIView[] fishes = FindObjectsOfType<FishAIView>();

            for (int i = fishes.Length - 1; i >= 0; i--)
            {
                fishes[i].GotAttackedBy(null, fishes[i].MaxHealth, true);
            }
        }
        #endregion

        public void StopGame()
        {
            // A scale above 0.1 counts as running and becomes 0; anything else, slow motion such
            // as 0.05 included, becomes 1.
            Time.timeScale = Time.timeScale > 0.1f ? 0f : 1f;
        }

    }
}
