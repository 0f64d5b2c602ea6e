/*
 * Waits for FirstSceneLoader to report all scenes loaded, then activates every direct child.
 */
using UnityEngine;

public class ActivateOnAllScenesLoaded : MonoBehaviour
{
    private void Awake()
    {
        FirstSceneLoader.OnAllScenesLoaded += OnAllScenesLoaded;
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event never calls into a destroyed component.
        FirstSceneLoader.OnAllScenesLoaded -= OnAllScenesLoaded;
    }

    private void OnAllScenesLoaded()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
