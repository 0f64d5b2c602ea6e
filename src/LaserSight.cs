/*
 * Draws a two-point local-space line forward to the first raycast hit, or 500 units when nothing
 * is hit. An optional marker is moved to the line's end.
 */
using UnityEngine;


public class LaserSight : MonoBehaviour
{
    public Transform laserSightPoint;
    void Update()
    {
        LineRenderer lr = gameObject.GetComponent<LineRenderer>();
        lr.useWorldSpace = false;
        lr.positionCount = 2;
        RaycastHit hit;

        Physics.Raycast(transform.position, transform.forward, out hit);
        if (hit.collider)
        {
            // Only point 1 is set. Point 0 keeps whatever value the line renderer already holds.
            lr.SetPosition(1, new Vector3(0, 0, hit.distance));
            if (laserSightPoint)
            {
                laserSightPoint.position = hit.point;
            }
        }
        else
        {
            lr.SetPosition(1, new Vector3(0, 0, 500));
            if (laserSightPoint)
            {
                laserSightPoint.localPosition = new Vector3(0, 0, 500);
            }
        }

    }
}
