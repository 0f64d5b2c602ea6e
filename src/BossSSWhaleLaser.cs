/*
 * Drives two opposed laser beams on a boss. Awake builds two child LineRenderers and subscribes to
 * the boss state controller and to the parent actor's destruction event. Entering the LASER state
 * starts a grow coroutine for each beam and shows the pivot particles. Any other state, or
 * destruction, starts shrink coroutines instead. While laserOnline is set, FixedUpdate raycasts
 * along each beam, calls GotAttackedBy with DamagePerTick on any ISkyActorView it hits, moves that
 * beam's particle shower to the hit point and trims the beam to the hit distance.
 */
using UnityEngine;

public class BossSSWhaleLaser : MonoBehaviour
{
    // Private Variables,
    private LineRenderer[] myLineRenderers;

    [SerializeField]
    private GameObject[] particleShowers;
    [SerializeField]
    private GameObject[] pivotParticles;

    /// <summary>
    /// Per-beam length limit written by RayCast: the distance to the hit point, or laserDistance
    /// when nothing is hit. Both entries stay 0 until the first raycast.
    /// </summary>
    private float[] laserMaxDistance;

    // Inspector Class Variables
    [SerializeField]
    private Material laserLineMaterial;

    [SerializeField]
    private AnimationCurve laserStartEasing;
    [SerializeField]
    private AnimationCurve laserShutdownEasing;

    /// <summary>
    /// Both beam coroutines write this field, so it holds whichever beam updated it last.
    /// </summary>
    private float currentLaserDistance;

    // Laser Properties
    [SerializeField]
    private float laserDistance = 10.0f;
    [SerializeField]
    private float laserStartDuration = 1.0f;
    [SerializeField]
    private LayerMask LaserHitMask;
    public float DamagePerTick = 0.1f;

    /// <summary>
    /// Gates raycasting. The grow coroutine sets it, and only the end of a shrink coroutine clears
    /// it.
    /// </summary>
    private bool laserOnline;
    /// <summary>
    /// Marks a shrink in progress, so enableLaser can restart the beams partway through shutting
    /// down.
    /// </summary>
    private bool laserShrinking;

    private Evdarel.ISkyActorView myAI;

    #region UNITY_METHODS
    void Awake()
    {
        // An ISkyActorView must exist on this object or a parent, because both event hookups and
        // OnDestroy dereference myAI.
        myAI = GetComponentInParent<Evdarel.ISkyActorView>();
        // This is a static event, so the handler is removed again in OnDestroy.
        BossSSWhaleStateController.OnStateChanged += onStateChanged;
        myAI.OnBeingDestroyed += onBeingDestroyed;

        laserMaxDistance = new float[2];
        setUpLineRenderers();
    }

    void OnDestroy() {
        myAI.OnBeingDestroyed -= onBeingDestroyed;
        BossSSWhaleStateController.OnStateChanged -= onStateChanged;
    }

    private void onBeingDestroyed(object sender, EventArgs<Evdarel.ISkyActorView> e) {
        disableLaser();
    }

    /// <summary>
    /// Casts from the beam holder's own position along its forward, up to laserDistance, against
    /// LaserHitMask only.
    /// </summary>
    private void RayCast(int index)
    {
        LineRenderer lr = myLineRenderers[index];

        RaycastHit hit;
        if(Physics.Raycast(lr.transform.position, lr.transform.forward, out hit, laserDistance, LaserHitMask))
        {
            // Measured from this object's position. The beam holders sit at local zero, so this
            // matches the beam origin.
            laserMaxDistance[index] = Vector3.Distance(transform.position, hit.point);
            Evdarel.ISkyActorView attackTarget = hit.collider.gameObject.GetComponent<Evdarel.ISkyActorView>();
            if (attackTarget != null) {
                // Runs every FixedUpdate while a target is hit, so damage scales with the physics
                // rate. For example, 0.1 at 50 fixed steps per second gives 5 per second.
                attackTarget.GotAttackedBy(myAI, DamagePerTick, false);
            }

            particleShowers[index].transform.position = hit.point;
            particleShowers[index].SetActive(true);
        }
        else
        {
            particleShowers[index].SetActive(false);
            laserMaxDistance[index] = laserDistance;
        }

        updateLaserVisual(index);
        // Debug ray drawn 3 units higher so it stays visible beside the beam, lasting one frame.
        Debug.DrawRay(lr.transform.position + new Vector3(0,3,0), lr.transform.forward * laserMaxDistance[index], Color.green, Time.deltaTime);
    }

    private void FixedUpdate()
    {
        // True while growing, fully on and shrinking, because laserOnline clears only when a
        // shrink finishes.
        if (laserOnline)
        {
            for(int index = 0; index < myLineRenderers.Length; index++)
                RayCast(index);
        }
    }
    #endregion


    /// <summary>
    /// Moves the end point of the LineRenderer to the current maximum laser distance.
    /// </summary>
    /// <param name="laserIndex"></param>
    private void updateLaserVisual(int laserIndex)
    {
        myLineRenderers[laserIndex].SetPosition(1, new Vector3(0, 0, laserMaxDistance[laserIndex]));
    }

    private void enableLaser()
    {
        // A call while the laser is on and not shrinking does nothing. StopAllCoroutines cancels
        // running shrink routines so they cannot clear laserOnline after the restart.
        if (!laserOnline || laserShrinking)
        {
            StopAllCoroutines();
            laserShrinking = false;
            for (int index = 0; index < myLineRenderers.Length; index++)
                StartCoroutine(laserEnableRoutine(index));
            for (int index = 0; index < pivotParticles.Length; index++)
                pivotParticles[index].SetActive(true);
        }
    }

    private void disableLaser()
    {
        // Hidden by fixed index, so particleShowers needs at least two entries.
        particleShowers[0].SetActive(false);
        particleShowers[1].SetActive(false);
        // If the laser is already off, only the showers are hidden.
        if (laserOnline)
        {
            laserShrinking = true;
            for (int index = 0; index < myLineRenderers.Length; index++)
                StartCoroutine(laseDisableRoutine(index));
            for (int index = 0; index < pivotParticles.Length; index++)
                pivotParticles[index].SetActive(false);
        }
    }

    private void onStateChanged(AnimationStateEnum state) {
        if (state == AnimationStateEnum.LASER)
        {
            enableLaser();
        }
        else {
            disableLaser();
        }
    }

    #region COROUTINES

    /// <summary>
    /// Sets laserOnline immediately so FixedUpdate starts raycasting, then eases the length from 0
    /// to laserDistance over laserStartDuration. Example: with duration 1, a linear curve and
    /// laserDistance 10, at timer 0.5 the length is 5, shown as the smaller of 5 and the hit
    /// distance.
    /// </summary>
    private System.Collections.IEnumerator laserEnableRoutine(int laserIndex)
    {
        LineRenderer lr = myLineRenderers[laserIndex];
        laserOnline = true;

        Vector3 newPos = Vector3.zero;
        float startDistance = 0;
        float endDistance = laserDistance;
        for (float timer = 0; timer < laserStartDuration; timer += Time.deltaTime)
        {
            float step = Mathf.InverseLerp(0, laserStartDuration, timer);
            float stepCrv = laserStartEasing.Evaluate(step);
            currentLaserDistance = Mathf.Lerp(startDistance, endDistance, stepCrv);
            newPos.z = Mathf.Min(laserMaxDistance[laserIndex], currentLaserDistance);
            lr.SetPosition(1, newPos);
            yield return null;
        }

        currentLaserDistance = Mathf.Min(laserMaxDistance[laserIndex], laserDistance);
        // Jumps to the full laserDistance. The next FixedUpdate trims it to the hit distance.
        lr.SetPosition(1, new Vector3(0,0, laserDistance));
    }

    /// <summary>
    /// Mirrors the grow routine from laserDistance down to 0, using laserStartEasing over
    /// laserStartDuration.
    /// </summary>
    private System.Collections.IEnumerator laseDisableRoutine(int laserIndex)
    {
        LineRenderer lr = myLineRenderers[laserIndex];

        Vector3 newPos = Vector3.zero;
        float startDistance = laserDistance;
        float endDistance = 0;
        for (float timer = 0; timer < laserStartDuration; timer += Time.deltaTime)
        {
            float step = Mathf.InverseLerp(0, laserStartDuration, timer);
            float stepCrv = laserStartEasing.Evaluate(step);
            currentLaserDistance = Mathf.Lerp(startDistance, endDistance, stepCrv);
            newPos.z = Mathf.Min(laserMaxDistance[laserIndex], currentLaserDistance);
            lr.SetPosition(1, newPos);
            yield return null;
        }

        currentLaserDistance = 0;
        lr.SetPosition(1, Vector3.zero);
        // This is the only place laserOnline is cleared, which stops raycasting and damage.
        laserOnline = false;
        laserShrinking = false;
    }
    #endregion

    #region HELPER_FUNCTIONS
    /// <summary>
    /// Holders sit at this object's origin. Index 0 faces forward and index 1 is turned 180 degrees
    /// about Y, giving the two opposed beams that the gizmo also draws. Local space lets
    /// SetPosition(1, (0,0,d)) extend along each holder's forward, matching its raycast. Both
    /// points start at zero, so the beams are invisible until grown.
    /// </summary>
    private void setUpLineRenderers()
    {
        myLineRenderers = new LineRenderer[2];

        for (int index = 0; index < 2; index++)
        {
            GameObject lineHolderGO = new GameObject("lineHolder");
            lineHolderGO.transform.SetParent(transform);
            lineHolderGO.transform.localPosition = Vector3.zero;
            lineHolderGO.transform.localScale = Vector3.one;
            if (index == 0)
                lineHolderGO.transform.localRotation = Quaternion.identity;
            else
                lineHolderGO.transform.localRotation = Quaternion.Euler(0, 180, 0);


            LineRenderer lr = lineHolderGO.AddComponent<LineRenderer>();
            lr.material = laserLineMaterial;
            lr.SetPosition(0, Vector3.zero);
            lr.SetPosition(1, Vector3.zero);
            lr.useWorldSpace = false;

            myLineRenderers[index] = lr;
        }
    }
    #endregion

    /// <summary>
    /// Editor-only preview of both beam paths at full laserDistance.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 offSet = transform.position + laserDistance * this.transform.forward;
        Gizmos.DrawLine(transform.position, offSet);
        offSet = transform.position + laserDistance * this.transform.forward * -1;
        Gizmos.DrawLine(transform.position, offSet);
    }
}
