/*
 * Spins the object continuously around the chosen axes at speed degrees per second, scaled by a
 * factor that follows the game state. The factor is 1 in an activate state, SlowDownFactor in a
 * deactivate state, and unchanged in any other state. It listens for state changes from Awake to
 * OnDestroy and applies the current state once in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Evdarel;
using CydaNix.Util;

public class StateDependentRotateMeByAxis : MonoBehaviour
{
	public bool randomStart;
	public float speed;
	public bool rotateX;
	public bool rotateY;
	public bool rotateZ;

	[Header("State Config")]
	public List<GameModel.State> ActivateStates;
	public List<GameModel.State> DeactivateStates;

	Vector3 rotationVector = new Vector3();

	public float SlowDownFactor = 0.5f;
	private float usedFactor = 1;

	private void Awake()
	{
		GameModel.AddOnGameStateChanged(OnGameStateChanged);
	}

	private void OnDestroy()
	{
		GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
	}

	// Use this for initialization
	void Start ()
	{
		// Each selected axis gets its own random starting angle between 0 and 360 degrees.
		if (randomStart) {
			Vector3 random = new Vector3(0,0,0);
			if(rotateX) {
				random += new Vector3(RealRandom.Next(0f,360f),0,0);
			}
			if(rotateY) {
				random += new Vector3(0,RealRandom.Next(0f,360f),0);
			}
			if(rotateZ) {
				random += new Vector3(0,0,RealRandom.Next(0f,360f));
			}

			transform.Rotate(random);
		}

		// With speed 90 and rotateY and rotateZ set, the vector is (0, 90, 90), so each of those
		// axes turns 90 degrees per second, or 45 at a SlowDownFactor of 0.5.
		if(rotateX) {
			rotationVector += new Vector3(speed,0,0);
		}
		if(rotateY) {
			rotationVector += new Vector3(0,speed,0);
		}
		if(rotateZ) {
			rotationVector += new Vector3(0,0,speed);
		}
        checkState(GameView.Instance.CurrentState);
	}

	private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
	{
		checkState(e.Value);

	}

	private void checkState(GameModel.State state)
	{
	    // A state found in both lists counts as activating, because that list is checked first.
	    if (ActivateStates.Contains(state))
	    {
	        usedFactor = 1;
	    }
	    else
	    {
            if (DeactivateStates.Contains(state)) 
            {
                usedFactor = SlowDownFactor;
            }
	    }
	}

	// Update is called once per frame
	void Update () 
	{
	    transform.Rotate(rotationVector * usedFactor * Time.deltaTime);
	}
}
