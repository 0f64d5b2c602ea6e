/*
 * At start, sets per-layer cull distances on the attached camera: layers 8, 17 and 11 get the
 * ground, city and cloud fields, and every other layer stays zero, which Unity treats as the far
 * clip plane.
 */
using UnityEngine;

public class CameraCullingMask : MonoBehaviour {

    public int groundDistance;
    public int cityDistance;
    public int cloudDistance;

    // Start is called before the first frame update
    void Start()
    {
        Camera cam = GetComponent<Camera>();
        float[] distances = new float[32];
        distances[8] = groundDistance;
        distances[17] = cityDistance;
        distances[11] = cloudDistance;
        cam.layerCullDistances = distances;
    }
}
