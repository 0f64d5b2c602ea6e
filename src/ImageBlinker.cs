using UnityEngine;
using UnityEngine.UI;

public class ImageBlinker : StandardUIBlinker
{
    private Image blinkImg;
    // Use this for initialization
    void Awake ()
    {
		blinkImg = GetComponent<Image>();
	}
	
	// Update is called once per frame
	public override void Update () {
        base.Update();
        // Copies the colour computed by the base blinker onto the Image each frame.
        blinkImg.color = Col;

    }
}
