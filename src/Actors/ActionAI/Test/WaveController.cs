namespace Actors.ActionAI.Test {
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    /// Runs a test sequence of waves, one per child GameObject. It enables the first wave at start,
    /// and each time the player enters the trigger it destroys every AIAgent, disables the current
    /// wave and enables the next one if there is one.
    /// </summary>
    public class WaveController : MonoBehaviour {
        private GameObject[] _waves;
        private int _wave;

        [UsedImplicitly]
        private void Start() {
            // Child order sets the wave order. Start only activates the first wave and leaves the
            // others in their scene state.
            _waves = new GameObject[transform.childCount];
            for (int i = 0; i < _waves.Length; i++) {
                _waves[i] = transform.GetChild(i).gameObject;
            }
            
            _waves[_wave].SetActive(true);
        }

        [UsedImplicitly]
        private void OnTriggerEnter(Collider other) {
            if (!other.CompareTag("Player")) {
                return;
            }
            
            // Every action-AI agent in the scene is destroyed, not only those of the current wave.
            foreach (var actor in FindObjectsOfType<global::ActionAI.Core.AIAgents.AIAgent>()) {
                Destroy(actor.gameObject);
            }
            
            _waves[_wave].SetActive(false);
            _wave++;
            
            // After the last wave, nothing new is activated.
            if (_wave >= _waves.Length) {
                return;
            }

            _waves[_wave].SetActive(true);
        }
    }
}
