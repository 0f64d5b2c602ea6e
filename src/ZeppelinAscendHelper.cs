using UnityEngine.AI;
using System.Collections;
using Evdarel;
using UnityEngine;

/// <summary>
/// CLASS ZeppelinAscendHelper
/// 
/// Handles rising the zeppelin to the next level.
/// </summary>
public class ZeppelinAscendHelper : MonoBehaviour {

    Animator anim;
    NavMeshHit hit;

    public AnimationCurve RiseEasing;

    public float RiseDuration = 5.0f;

    void Awake ()
    {
        // Requires an Animator. Speed scales inversely with RiseDuration: 5 leaves it unchanged, 10
        // halves it.
        anim = gameObject.GetComponent<Animator>();

        //Alter the speed of the animation component to ensure that the cut-scene duration matches the specified rise duration.
        anim.speed = (anim.speed * 5.0f) / RiseDuration;

        // The rise starts as soon as this object wakes.
        StartCoroutine(riseRoutine(RiseDuration));
    }

    IEnumerator riseRoutine(float dur)
    {
        float t = 0.0f;
        float easedT = 0.0f;

        Vector3 startPos = transform.position;
        // The target is computed once, at the start of the rise.
        Vector3 targetPos = findPositionInNextLevel();

        for (float i = 0.0f; i < dur; i += Time.deltaTime)
        {
            // Elapsed time maps to 0-1 and is eased by the curve; Vector3.Lerp clamps, so curve
            // values outside 0-1 cannot overshoot.
            t = Mathf.InverseLerp(0.0f, dur, i);
            easedT = RiseEasing.Evaluate(t);

            transform.position = Vector3.Lerp(startPos, targetPos, easedT);

            yield return null;
        }

        // The loop exits before reaching dur, so the final position is snapped exactly.
        transform.position = targetPos;
    }

    //Deparent the player rig from the zeppelin gondola.
    //This is called from an animation clip in the zeppelin cut-scene animation.
    public void DeparentPlayer()
    {
        // Expects a PlayerCoopView somewhere under the first child.
        PlayerCoopView pcv = transform.GetChild(0).transform.GetComponentInChildren<PlayerCoopView>();
        pcv.transform.SetParent(null);

        pcv.Movement.enabled = true;
        pcv.myRigidbody.isKinematic = false;

        Vector3 rot = pcv.transform.rotation.eulerAngles;
        // Keeps only the yaw so the player stands upright.
        rot.x = 0.0f;
        rot.z = 0.0f;

        pcv.transform.rotation = Quaternion.Euler(rot);

        Vector3 pos = pcv.transform.position;
        // For example, an interval of 10 on layer 3 gives y = 30.
        pos.y = PlayerSettings.Level_Y_Interval * GameView.Instance.LevelView.CurrentLayer;
        pcv.transform.position = pos;

        GameView.Instance.SetGameState(GameModel.State.LEVEL);
        Destroy(gameObject);
    }

    Vector3 findPositionInNextLevel()
    {
        // Used when no navmesh edge is found; area mask -1 searches all areas.
        Vector3 ret = transform.position + new Vector3(0.0f, PlayerSettings.Level_Y_Interval, 0.0f);

        if (NavMesh.FindClosestEdge(transform.position + new Vector3(0.0f, PlayerSettings.Level_Y_Interval, 0.0f), out hit, -1))
        {
            ret = hit.position;
        }

        return ret;
    }
}
