/*
 * Turns this object each frame to face Target when one is set.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	public Transform Target;

	void Update(){
		if(this!=null&&transform!=null&&Target!=null){
			transform.LookAt(Target.position);
		}
		
	}
}
