/*
 * UI version of the axis spinner: it sets the same per-axis rate in Start and rotates the cached
 * RectTransform every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaNix.Util;

public class RotateMeByAxisUI : MonoBehaviour
{
    public bool randomStart;
    public float speed;
    public bool rotateX;
    public bool rotateY;
    public bool rotateZ;

    private Vector3 rotationVector;
    private RectTransform rt;

    private void Awake()
    {
        // Cached once in Awake; on a UI object this is the object's own transform, so Start's
        // random turn and Update act on the same object.
        rt = GetComponent<RectTransform>();
    }

    void Start()
    {
        if (randomStart)
        {
            Vector3 randomVector = new Vector3(0, 0, 0);
            if (rotateX) randomVector += new Vector3(RealRandom.Next(0f, 360f), 0, 0);
            if (rotateY) randomVector += new Vector3(0, RealRandom.Next(0f, 360f), 0);
            if (rotateZ) randomVector += new Vector3(0, 0, RealRandom.Next(0f, 360f));
            transform.Rotate(randomVector);
        }

        // Start adds speed to each enabled axis, so the rate is speed degrees per second on every
        // axis switched on.
        if (rotateX) rotationVector += new Vector3(speed, 0, 0);
        if (rotateY) rotationVector += new Vector3(0, speed, 0);
        if (rotateZ) rotationVector += new Vector3(0, 0, speed);

    }

    void Update()
    {
        rt.Rotate(rotationVector * Time.deltaTime);
    }
}
