/*
 * On Start, turns off automatic physics transform syncing, makes this object's scene active, then
 * removes this component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Evdarel {
    public class SetActiveSceneOnAwake : MonoBehaviour
    {
        private void Start()
        {
            Physics.autoSyncTransforms = false;
            SceneManager.SetActiveScene(gameObject.scene);
            Destroy(this);
        }
    }	
}
