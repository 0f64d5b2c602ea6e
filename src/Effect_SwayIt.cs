/*
 * Sways a UI element around the anchored position captured in Awake. Every refreshframe fixed
 * steps, it offsets one axis by a sine of game time times strength, and it snaps back to rest when
 * disabled.
 */
using UnityEngine;

public class Effect_SwayIt : MonoBehaviour {
    private RectTransform myRect;
    private Vector3 originalPosition;
    public float interwall = 2;
    public float strength = 1;
    public bool doesX = false;
    public bool doesY = false;
    public bool doesZ = false;
    private int framecounter = 0;
    public int refreshframe = 5;
    
    // Use this for initialization
    void Awake () {
        myRect = this.gameObject.GetComponent<RectTransform>();
        originalPosition = myRect.anchoredPosition3D;
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        framecounter++;
        if ((framecounter % refreshframe) == 0)
        {
            // Each branch rebuilds the position from originalPosition, so when several axes are
            // enabled only the last enabled one (Z, then Y, then X) shows.
            if (doesX)
            {
                myRect.anchoredPosition3D = new Vector3(originalPosition.x + Mathf.Sin(Time.time * interwall) * strength, originalPosition.y, originalPosition.z);
            }

            if (doesY)
            {
                myRect.anchoredPosition3D = new Vector3(originalPosition.x, originalPosition.y + Mathf.Sin(Time.time * interwall) * strength, originalPosition.z);
            }

            if (doesZ)
            {
                myRect.anchoredPosition3D = new Vector3(originalPosition.x, originalPosition.y, originalPosition.z + Mathf.Sin(Time.time * interwall) * strength);
            }
        }
    }

    void OnDisable()
    {
        // Restoring the rest position means a re-enabled element starts from rest instead of from
        // a mid-sway offset.
        myRect.anchoredPosition3D = originalPosition;
    }
}
