/*
 * Sets the render queue on the shared material of this object's MeshRenderer, at Start from
 * RenderQueue or later through setQueue. Because the material is shared, every renderer using it
 * gets the change.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
    private Material mat;

    public int RenderQueue = 4000;

    private void Start()
    {
        // Objects without a MeshRenderer are left untouched.
        if (GetComponent<MeshRenderer>() != null)
        {
            mat = GetComponent<MeshRenderer>().sharedMaterial;
            mat.renderQueue = RenderQueue;
        }
    }

    public void setQueue(int newQueue)
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            mat = GetComponent<MeshRenderer>().sharedMaterial;
            mat.renderQueue = newQueue;
        }
    }
}
