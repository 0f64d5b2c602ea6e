/*
 * Draws an ellipse with a line renderer in local space and holds this object at the height of the
 * current level layer.
 */
using UnityEngine;
using Evdarel;

public class LineCircle : MonoBehaviour
{
	public int segments;
	public float xradius;
	public float yradius;
	LineRenderer line;

	private float level;

	void Start ()
	{
		line = gameObject.GetComponent<LineRenderer>();
		// One extra point repeats the first so the outline closes. With 36 segments, points run
		// every 10 degrees from 20 back to 380.
		line.positionCount = (segments + 1);
		line.useWorldSpace = false;
		CreatePoints ();
	}

	void OnEnable()
    {
		// The height is read only on enable. Update reapplies it every frame.
		level = GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval;
		Update();
    }

	void Update(){
		Vector3 pos = transform.position;
		pos.y = level;
		transform.position = pos;
	}
	
	void CreatePoints (){
		float x;
		float y;
		float z = 0f;

		float angle = 20f;

			for (int i = 0; i < (segments + 1); i++){
				x = Mathf.Sin (Mathf.Deg2Rad * angle) * xradius;
				y = Mathf.Cos (Mathf.Deg2Rad * angle) * yradius;
			
				line.SetPosition (i,new Vector3(x,y,z) );
			
				angle += (360f / segments);
			}
	}
}
