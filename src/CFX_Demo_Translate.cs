using UnityEngine;

// Moves its object along a direction each frame; CFX_AutoStopLoopedEffect disables it when the effect stops.
public class CFX_Demo_Translate : MonoBehaviour
{
    public float speed = 30f;
    public Vector3 axis = Vector3.forward;

    void Update()
    {
        transform.Translate(axis * speed * Time.deltaTime, Space.Self);
    }
}
