/*
 * Spins the icon one full turn about z over RotationTime, shaped by RotationEasing, then holds
 * still for StandStillTime before the next turn.
 */
using UnityEngine;


public class LoadingIconRotator : MonoBehaviour
{
    [SerializeField]
    private float StandStillTime;
    [SerializeField]
    private float RotationTime;
    [SerializeField]
    AnimationCurve RotationEasing;

    private float nextMove;
    private Vector3 startRot = Vector3.zero;
    private Vector3 endRot = new Vector3(0f, 0f, 360f);
    private Vector3 setRot = Vector3.zero;

    void Start()
    {
        nextMove = Time.time + StandStillTime;
    }

    private float l;
    private float e;

    void Update()
    {
        if(Time.time > nextMove){
            // With nextMove 3 and RotationTime 0.5, l is 0.5 at time 3.25, and the curve maps that
            // to the fraction of the turn.
            l = Mathf.InverseLerp(nextMove, nextMove + RotationTime, Time.time);
            e = RotationEasing.Evaluate(l);
            setRot = Vector3.Lerp(startRot, endRot, e);
            transform.localRotation = Quaternion.Euler(setRot);
        
            if(Time.time > nextMove + RotationTime){
                // Snaps back to zero, which looks the same as 360 degrees, and schedules the next
                // pause.
                transform.localRotation = Quaternion.Euler(startRot);
                nextMove = Time.time + StandStillTime;
            }
        }
    }

}
