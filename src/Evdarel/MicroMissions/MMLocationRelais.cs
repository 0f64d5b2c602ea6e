/*
 * Adds up how long the Player stays inside this location's trigger. Once that time reaches the
 * parent mission's minimum, it reports to the mission. Leaving the trigger resets the timer. When
 * the location is marked visited, it shows the progress text, scales it each frame by the
 * mission's easing curve, and then hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.MicroMissions
{
    // One location of a VisitLocationMission: staying MinimumTimeAtLocation inside it counts as a
    // visit, which shows the count of visited locations for TextShowDuration.
    public class MMLocationRelais : MonoBehaviour
    {
        [SerializeField] private Text progressText;
        private VisitLocationMission mission;
        private float timeInside;

        public bool LocationVisited { get; private set; }

        void Awake()
        {
            // The mission is cached once here, so the relais must already sit under a
            // VisitLocationMission when it awakes.
            mission = GetComponentInParent<VisitLocationMission>();
            if (progressText != null) progressText.gameObject.SetActive(false);
        }

        void OnTriggerStay(Collider other)
        {
            // Once LocationVisited is set, nothing more is counted or reported. Until then, the
            // mission is told every frame the time stays at or above the minimum.
            if (LocationVisited || !other.gameObject.tag.Equals("Player")) return;
            timeInside += Time.deltaTime;
            if (timeInside >= mission.MinimumTimeAtLocation)
            {
                mission.TriggerRelais(this);
            }
        }

        void OnTriggerExit(Collider other)
        {
            // Leaving resets the time, so the minimum must be spent in one unbroken stay.
            if (other.gameObject.tag.Equals("Player")) timeInside = 0f;
        }

        public void Visited(int locationCount)
        {
            LocationVisited = true;
            if (progressText != null)
            {
                // The shown count is locationCount plus one: 2 earlier visits out of 5 locations
                // show "3/5".
                progressText.text = (locationCount + 1) + "/" + mission.TotalLocations;
                StartCoroutine(ShowText());
            }
        }

        private IEnumerator ShowText()
        {
            progressText.gameObject.SetActive(true);
            for (float t = 0f; t < mission.TextShowDuration; t += Time.deltaTime)
            {
                // t divided by the duration runs from 0 toward 1 as the curve's input. Without a
                // curve, the text stays at full scale.
                float scale = mission.TextEasing != null ? mission.TextEasing.Evaluate(t / mission.TextShowDuration) : 1f;
                progressText.transform.localScale = Vector3.one * scale;
                yield return null;
            }
            progressText.gameObject.SetActive(false);
        }

        public void ResetRelais()
        {
            // Resetting allows the location to be counted and reported again.
            LocationVisited = false;
            timeInside = 0f;
        }
    }
}
