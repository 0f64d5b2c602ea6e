using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public float speed;

    // Update is called once per frame
    void Update()
    {
        // Spins around local Y at speed degrees per second.
        transform.Rotate(0, speed * Time.deltaTime, 0);
    }
}
