/*
 * Spins the object each frame around the enabled axes at speed degrees per second, optionally
 * starting from a random angle on those axes.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaNix.Util;

public class RotateMeByAxis : MonoBehaviour
{
    public bool randomStart;
    public float speed;
    public bool rotateX;
    public bool rotateY;
    public bool rotateZ;

    /// <summary>
    /// Degrees per second on each axis. ResetAxis replaces it, but Start then adds speed to each
    /// enabled axis on top of whatever it holds.
    /// </summary>
    private Vector3 rotationVector;

    public void ResetAxis(float x, float y, float z)
    {
        rotationVector = new Vector3(x,y,z);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (randomStart)
        {
            Vector3 randomVector = new Vector3(0, 0, 0);
            // Each enabled axis gets its own random start angle between 0 and 360.
            if (rotateX) randomVector += new Vector3(RealRandom.Next(0f, 360f), 0, 0);
            if (rotateY) randomVector += new Vector3(0,RealRandom.Next(0f, 360f), 0);
            if (rotateZ) randomVector += new Vector3(0, 0, RealRandom.Next(0f, 360f));
            transform.Rotate(randomVector);
        }

        if (rotateX) rotationVector += new Vector3(speed,0,0);
        if (rotateY) rotationVector += new Vector3(0,speed,0);
        if(rotateZ) rotationVector += new Vector3(0,0,speed);

    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by deltaTime, so the spin rate does not depend on frame rate.
        transform.Rotate(rotationVector * Time.deltaTime);
    }
}
