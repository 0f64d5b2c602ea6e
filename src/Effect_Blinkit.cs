/*
 * Pulses the alpha of either an image or a text on a sine of game time, keeping its RGB and
 * updating only every refreshframe fixed steps.
 */
using UnityEngine;
using UnityEngine.UI;
public class Effect_Blinkit : MonoBehaviour
{

    public Image theImage;
    public Text theText;
    public float interwall = 2;
    public float blinkbreak = 1f;
    public bool imageOrText = true;
    private int framecounter = 0;
    public int refreshframe = 5;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        framecounter++;

        // refreshframe is a modulus, so it must be nonzero.
        if ((framecounter % refreshframe) == 0)
        {
            if (imageOrText)
            {
                // Sine swings from -1 to 1, so about half of each cycle has alpha at or below
                // zero.
                theImage.color = new Color(theImage.color.r, theImage.color.g, theImage.color.b, Mathf.Sin(Time.time * interwall));
            }
            else
            {
                theText.color = new Color(theText.color.r, theText.color.g, theText.color.b, Mathf.Sin(Time.time * interwall));
            }
        }
    }
}
