/*
 * Moves the object's local position along a sine wave on the selected axes, all sharing one offset
 * whose amplitude grows by increase per second. Unselected axes are held at 0. Enabling or
 * disabling restarts both the wave and the growth.
 */
using UnityEngine;

public class SwayMeByAxis : MonoBehaviour
{
    public bool randomStart;
    public float intensity;
	public float increase;
	private float increaseCounter = 0;
	private float counter = 0;
    public float frequency = 1;
    public bool swayX;
    public bool swayY;
    public bool swayZ;

	Vector3 swayVector = new Vector3();

	void OnDisable()
	{
		counter = 0;
		increaseCounter = 0;
	}

	void OnEnable()
	{
		counter = 0;
		increaseCounter = 0;
	}

    // Update is called once per frame
    void Update () 
    {
        counter += Time.deltaTime;
		increaseCounter += increase * Time.deltaTime;
		calculatePosition();
		Vector3 pos = new Vector3();
        if(swayX) {
            pos += new Vector3(swayVector.x ,0,0);
        }
        if(swayY) {
            pos += new Vector3(0, swayVector.y,0);
        }
        if(swayZ) {
			pos += new Vector3(0,0, swayVector.z);
        }
        transform.localPosition = pos;
    }

    void calculatePosition()
    {
		// With intensity 1, increase 0.5 and frequency 1, at 2.25 s the amplitude is 2.125 and
		// sin(4.5π) = 1, so the offset is 2.125.
		swayVector.x = swayVector.y = swayVector.z = (intensity + increaseCounter) * Mathf.Sin(frequency * (Mathf.PI * 2) * counter );
    }
}
