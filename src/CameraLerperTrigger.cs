using UnityEngine;

/// <summary>
/// It has no behaviour.
/// </summary>
public class CameraLerperTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {

    }
}
