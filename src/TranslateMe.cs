using UnityEngine;

public class TranslateMe : MonoBehaviour
{
	public float speed;



	// Update is called once per frame
	void Update () 
	{
		// Moves along the local forward axis at speed units per second.
		transform.Translate(0,0,speed * Time.deltaTime);
	}
}
