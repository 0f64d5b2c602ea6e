/*
 * Controls one segment in a chain led by a SnakeFollowMain head: each physics step it faces its
 * followTransform and keeps the distance to it that was measured in Start. The segment carries a
 * ring of drone mounts on droneMountHolder. activeDrones holds four indices into that ring;
 * RotateDrones shifts them by two per 60 degree turn, and FireSalves shoots from them. Only once
 * marked as tail does it take damage, which flashes the weak point and, at zero health, credits
 * the head's AISkyActor and removes the segment from the head. MakeTailSegment releases some
 * drones as free AI actors, kills the rest and reshapes the segment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Evdarel.Helpers;
using ActionAI.Core.AIControllers;
using Actors.ActionAI;
using Evdarel;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIDecisionMakers;
using Utils.Behaviours;
using NodeCanvas.BehaviourTrees;

public class SnakeFollowSegment : MonoBehaviour, IFollowTransform
{
    /// <summary>
    /// Tail flag: enables damage and DestroySegment, blocks FireSalves and skips the sharkThingy
    /// tilt when rotating.
    /// </summary>
    [SerializeField]
    private bool isLast;
    [SerializeField]
    private Transform droneMountHolder;
    [SerializeField]
    private Transform[] droneMountPoints;
    public Transform[] DroneMountPoints { get { return droneMountPoints; } }
    [SerializeField]
    private GameObject[] droneConfiguration;
    public GameObject[] DroneConfiguration { get { return droneConfiguration; } }
    /// <summary>
    /// Degrees about local z per rotation step; each step shifts the active indices by two, so six
    /// steps make a full turn.
    /// </summary>
    private float droneMountTurnAngel { get { return 60f; } }

    [SerializeField]
    private GameObject sharkThingy;
    /// <summary>
    /// Four indices into droneMountPoints; FireSalves uses the first half for the right side and
    /// the second half for the left.
    /// </summary>
    [SerializeField]
    private int[] activeDrones;

    public AnimationCurve MountRotateEasing;

    public AnimationCurve DroneWeaponToggleEasing;

    /// <summary>
    /// Overwritten in Awake with this segment's share of the head's health.
    /// </summary>
    private float realHealth = 50f;
    
    /// <summary>
    /// Keeps the kill branch in TakeDamage from running a second time.
    /// </summary>
    private bool destroyed;
    /// <summary>
    /// Head MaxHealth split evenly over its segments plus one; e.g. 600 with 5 segments gives 100.
    /// This is also the damage credited to the head when the segment dies.
    /// </summary>
    private float myHealthPart;

    [SerializeField]
    private float mountRotateDuration = 2f;
    [SerializeField]
    private float releaseSharkThingyDuration = 1f;
    /// <summary>
    /// Number of drones to release; setDronesFree divides the mount count by it to get the spacing.
    /// </summary>
    [SerializeField]
    private int droneSpawnCountOnSegmentDestroy = 2;

    [SerializeField]
    private SnakeFollowMain head;
    [SerializeField]
    private Transform anchorTransform;
    public Transform AnchorTransform { get { return anchorTransform; } }

    public Transform MyTransform { get { return transform; } }

    public void SetHead(SnakeFollowMain main)
    {
        head = main;
    }

    private Rigidbody myRigid;

    [SerializeField]
    private Transform followTransform;
    /// <summary>
    /// Fetched with GetComponent on every read.
    /// </summary>
    public IFollowTransform FollowTransform { get { return followTransform.GetComponent<IFollowTransform>(); } }
    public void SetFollowTransform(Transform f)
    {
        followTransform = f;
    }

    [SerializeField]
    private MeshRenderer weakPoint;

    /// <summary>
    /// Distance to the followed transform at Start, kept while following.
    /// </summary>
    private float initalDistance;

    private Vector3 currentDir
    {
        get { return (followTransform.position - transform.position); }
    }
    /// <summary>
    /// Point on the line to the followed transform at initalDistance from it; e.g. target at
    /// (0,0,10), self at (0,0,0) and distance 8 give (0,0,2).
    /// </summary>
    private Vector3 targetPos
    {
        get { return followTransform.position - currentDir.normalized * initalDistance; }
    }

    private float currentSqrDistance
    {
        get { return (followTransform.position - transform.position).sqrMagnitude; }
    }

    /// <summary>
    /// Yaw difference in degrees with the vertical components removed, from 0 to 180.
    /// </summary>
    private float currentYAngel
    {
        get
        {
            Vector3 a = transform.forward;
            a.y = 0;
            Vector3 b = FollowTransform.MyTransform.forward;
            b.y = 0;
            return Vector3.Angle(a, b);
        }
    }

    /// <summary>
    /// Reads head.MySegments and MaxHealth, so the head must be assigned before Awake; calling
    /// SetHead later does not change the health share.
    /// </summary>
    private void Awake()
    {
        myRigid = GetComponent<Rigidbody>();
        originalColor = weakPoint.material.color;
        myHealthPart = head.GetComponent<AISkyActor>().MaxHealth / (head.MySegments.Count + 1);
        realHealth = myHealthPart;
    }

    /// <summary>
    /// Start cycles this once with dir 1, so with twelve mounts the initial set is 0, 1, 6, 7.
    /// </summary>
    public void SetInitalActiveDrones()
    {
        activeDrones = new int[4]{ 2, 3, 8, 9 };
    }

    public void CycleActiveDrones(int dir = 1)
    {
        activeDrones[0] = shiftActiveDrones(activeDrones[0], dir);
        activeDrones[1] = shiftActiveDrones(activeDrones[1], dir);
        activeDrones[2] = shiftActiveDrones(activeDrones[2], dir); 
        activeDrones[3] = shiftActiveDrones(activeDrones[3], dir);

    }
    /// <summary>
    /// Moves an index back by two per step of dir and wraps once by the mount count; e.g. 1 with
    /// dir 1 and twelve mounts gives 11, and 11 with dir -1 gives 1.
    /// </summary>
    private int shiftActiveDrones(int activeindex, int dir)
    {
        activeindex -= (dir * 2);
        if (activeindex >= droneMountPoints.Length)
        {
            activeindex -= droneMountPoints.Length;
        }
        if (activeindex < 0)
        {
            activeindex = droneMountPoints.Length + activeindex;
        }
        return activeindex;
    }

    public void RotateDrones(int dir = 1)
    {
        rotateDrones(dir);
    }
    /// <summary>
    /// Skipped when there are no mounts; otherwise the current active drones are deactivated before
    /// the turn.
    /// </summary>
    private void rotateDrones(int dir = 1)
    {
        if (droneMountPoints.Length<=0)
        {
            return;
        }

        deactivateDrones(activeDrones);

        // An interrupted turn is finished instantly: its target rotation and index shift are
        // applied, so no step is lost and the next turn starts from there.
        if (droneRotCoroutine!=null)
        {
            StopCoroutine(droneRotCoroutine);
            if (droneTurnPending)
            {
                droneMountHolder.localRotation = pendingDroneRot;
                CycleActiveDrones(pendingDroneDir);
                droneTurnPending = false;
            }
        }

        // Kept so a later call can stop this turn.
        droneRotCoroutine = rotateDronesRoutine(dir);        
        StartCoroutine(droneRotCoroutine);
    }

    private void deactivateAllDrones()
    {
        for (int i = 0; i<droneMountPoints.Length; i++)
        {
            deactivateDrone(droneMountPoints[i]);
        }
    }
    private void activateDrones(int[] droneIndices)
    {
        for (int i = 0; i<droneIndices.Length; i++)
        {
            activateDrone(droneMountPoints[droneIndices[i]]);
        }
    }
    private void activateDrone(Transform droneMount)
    {
        if (droneMount == null)
        {
            return;
        }
        AIDroneController aidc = droneMount.GetComponentInChildren<AIDroneController>();
        AIAgent aa = droneMount.GetComponentInChildren<AIAgent>();
        AISkyActor aisc = droneMount.GetComponentInChildren<AISkyActor>();
        BTDecisionMaker btdc = droneMount.GetComponentInChildren<BTDecisionMaker>();
        ScriptDecisionMaker sdc = droneMount.GetComponentInChildren<ScriptDecisionMaker>();
        BehaviourTreeOwner bto = droneMount.GetComponentInChildren<BehaviourTreeOwner>();

        aidc.CanMove = false;
        aidc.enabled = false;//shouldnt be active anyway, but lets make sure :)

        aisc.enabled = false;
        btdc.enabled = false;
        sdc.enabled = false;
        bto.enabled = false;
        aa.enabled = false;
    }

    private void deactivateDrones(int[] droneIndices)
    {
        for (int i = 0; i<droneIndices.Length; i++)
        {
            deactivateDrone(droneMountPoints[droneIndices[i]]);
        }
    }
    /// <summary>
    /// A null mount is skipped; otherwise its health circle is hidden and its movement and AI
    /// components are switched off.
    /// </summary>
    private void deactivateDrone(Transform droneMount)
    {
        if (droneMount==null)
        {
            return;
        }
        AIDroneController aidc = droneMount.GetComponentInChildren<AIDroneController>();
        AIAgent aa = droneMount.GetComponentInChildren<AIAgent>();
        AISkyActor aisc = droneMount.GetComponentInChildren<AISkyActor>();
        BTDecisionMaker btdc = droneMount.GetComponentInChildren<BTDecisionMaker>();
        ScriptDecisionMaker sdc = droneMount.GetComponentInChildren<ScriptDecisionMaker>();
        BehaviourTreeOwner bto = droneMount.GetComponentInChildren<BehaviourTreeOwner>();

        if (aisc.UIHealthCircle != null)
        {
            aisc.UIHealthCircle.Hide();
        }

        aidc.CanMove = false;
        aidc.enabled = false;

        aisc.enabled = false;
        btdc.enabled = false;
        sdc.enabled = false;
        bto.enabled = false;
        aa.enabled = false;
    }

    /// <summary>
    /// Slides the transform from its local origin to (0,0,2) along DroneWeaponToggleEasing; the
    /// loop stops before t reaches duration, so the end position is set after it.
    /// </summary>
    private IEnumerator enableDroneWeapon(Transform droneTransform, float duration)
    {
        Vector3 target = new Vector3(0, 0, 2f);
        for (float t = 0; t<duration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0, duration, t);

            float e = DroneWeaponToggleEasing.Evaluate(p);
            droneTransform.localPosition = Vector3.Lerp(Vector3.zero, target, e);

            yield return null;
        }
        droneTransform.localPosition = target; //make sure we end in this pos
    }
    /// <summary>
    /// Reverse of enableDroneWeapon; with a null transform it just waits one frame.
    /// </summary>
    private IEnumerator disableDroneWeapon(Transform droneTransform, float duration)
    {
        Vector3 origin = new Vector3(0, 0, 2f);
        if (droneTransform!=null)
        {

        for (float t = 0; t<duration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0, duration, t);

            float e = DroneWeaponToggleEasing.Evaluate(p);
            droneTransform.localPosition = Vector3.Lerp(origin, Vector3.zero, e);

            yield return null;
        }
        droneTransform.localPosition = Vector3.zero; //make sure we end in this pos
        }

        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Turn state shared with rotateDrones so that an interrupted turn can be completed there.
    /// </summary>
    IEnumerator droneRotCoroutine;
    private bool droneTurnPending;
    private Quaternion pendingDroneRot;
    private int pendingDroneDir;
    /// <summary>
    /// The target is stored as pending before any animation, so stopping this routine at any yield
    /// still leaves rotateDrones a complete turn to apply.
    /// </summary>
    private IEnumerator rotateDronesRoutine(int dir = 1)
    {
        Vector3 currentDroneRot = droneMountHolder.localRotation.eulerAngles;
        Vector3 targetDroneRot = currentDroneRot + new Vector3(0, 0, droneMountTurnAngel * dir);
        pendingDroneRot = Quaternion.Euler(targetDroneRot);
        pendingDroneDir = dir;
        droneTurnPending = true;
        Vector3 sharkThingBefore = new Vector3(0f, 0f, 0f);
        Vector3 sharkThingTarget = new Vector3(-35, 0, 0);

        // Segments that are not the tail tilt sharkThingy to -35 degrees on x before the turn and
        // back afterwards; makeTailSegment gives the tail a fixed pose instead.
        if (!isLast)
        { 
        for (float t = 0; t<releaseSharkThingyDuration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0, mountRotateDuration, t);
            float e = MountRotateEasing.Evaluate(p);
            sharkThingy.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(sharkThingBefore), Quaternion.Euler(sharkThingTarget), e);

            yield return null;
        }
            sharkThingy.transform.localRotation = Quaternion.Euler(sharkThingTarget);
        }

        for (float t = 0; t<mountRotateDuration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0, mountRotateDuration, t);
            float e = MountRotateEasing.Evaluate(p);
            droneMountHolder.localRotation = Quaternion.Lerp(Quaternion.Euler(currentDroneRot), Quaternion.Euler(targetDroneRot), e);

            yield return null;
        }
        droneMountHolder.localRotation = Quaternion.Euler(targetDroneRot); //in case we skip some value

        // The indices shift and the pending flag clears in the same frame as the final snap, so a
        // later stop cannot apply this turn twice.
        CycleActiveDrones(dir);
        droneTurnPending = false;
        activateDrones(activeDrones);

        if (!isLast)
        { 
        for (float t = 0; t<releaseSharkThingyDuration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0, mountRotateDuration, t);
            float e = MountRotateEasing.Evaluate(p);
            sharkThingy.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(sharkThingTarget), Quaternion.Euler(sharkThingBefore), e);

            yield return null;
        }
            sharkThingy.transform.localRotation = Quaternion.Euler(sharkThingBefore);
        }


    }


    /// <summary>
    /// initalDistance is measured here, so followTransform must be in place by Start; all mounts
    /// are switched off before the initial set is chosen.
    /// </summary>
    void Start()
    {
        initalDistance = Vector3.Distance(followTransform.position, transform.position);
        deactivateAllDrones();

        SetInitalActiveDrones();
        CycleActiveDrones(1);        
    }

    /// <summary>
    /// Uses MovePosition and MoveRotation, which take effect during the physics step.
    /// </summary>
    void FixedUpdate()
    {

        followTarget();
    }

    private void followTarget()
    {
        // The rotation is computed from the position before this step's move.
        myRigid.MoveRotation(Quaternion.LookRotation(currentDir, Vector3.up));
        myRigid.MovePosition(targetPos);
    }

    private Color originalColor;

    public void Flash(float showDuration, float duration, MeshRenderer mr)
    {
        StartCoroutine(FlashRoutine(showDuration, duration, mr));
    }
    /// <summary>
    /// Shows red on color and emission for showDuration, then blends back to the color cached in
    /// Awake over duration; each call starts its own coroutine.
    /// </summary>
    private IEnumerator FlashRoutine(float showDuration, float duration, MeshRenderer mr)
    {
        Color hitColor = Color.red;

        mr.material.color = hitColor;
        mr.material.SetColor("_EmissionColor", hitColor);

        yield return new WaitForSeconds(showDuration);

        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            float p = Mathf.InverseLerp(0f, duration, t);

            Color newCol = Color.Lerp(hitColor, originalColor, p);
            mr.material.color = newCol;
            mr.material.SetColor("_EmissionColor", newCol);
            yield return null;
        }
        mr.material.SetColor("_EmissionColor", originalColor);
        mr.material.color = originalColor;
    }

    private void setDronesFree()
    {
        if (droneMountPoints.Length <= 0)
        {
            return;
        }
        float force = 1.5f;
        Vector3 randomDir = Vector3.zero;
        Vector3 rot = Vector3.zero;

        int amount = droneSpawnCountOnSegmentDestroy;
        // Integer spacing between released mounts; e.g. twelve mounts and a count of 2 give step
        // 6, which releases mounts 0 and 6.
        int step = Mathf.FloorToInt(droneMountPoints.Length / amount);

        List<int> releasedMounts = new List<int>();
        for (int i = 0; i < droneMountPoints.Length; i += step)
        {
            releasedMounts.Add(i);

            Vector3 v = droneMountPoints[i].position - droneMountHolder.transform.position;


            randomDir = v.normalized;
            randomDir.y = 0;


            // Each released drone gets its AI components, sound, pause handling and health circle
            // enabled. It is then unparented, flattened to its yaw, moved to this segment's height
            // and pushed outward horizontally with an impulse of 1.5.
            AIDroneController aidc = droneMountPoints[i].GetComponentInChildren<AIDroneController>();
            droneMountPoints[i].GetComponentInChildren<AIAgent>().SetManuallyActive(false);
            AIAgent aa = droneMountPoints[i].GetComponentInChildren<AIAgent>();
            AISkyActor aisc = droneMountPoints[i].GetComponentInChildren<AISkyActor>();
            AudioSource aso = droneMountPoints[i].GetComponentInChildren<AudioSource>();
            BTDecisionMaker btdc = droneMountPoints[i].GetComponentInChildren<BTDecisionMaker>();
            ScriptDecisionMaker sdc = droneMountPoints[i].GetComponentInChildren<ScriptDecisionMaker>();
            BehaviourTreeOwner bto = droneMountPoints[i].GetComponentInChildren<BehaviourTreeOwner>();

            if (aso != null)
            {
                aso.enabled = true; 
            }

            aidc.CanMove = true;
            aidc.enabled = true;

            aa.enabled = true;
            aisc.enabled = true;
            btdc.enabled = true;
            sdc.enabled = true;
            bto.enabled = true;

            rot = aidc.transform.rotation.eulerAngles;
            rot.x = 0;
            rot.z = 0;

            droneMountPoints[i].gameObject.GetComponentInChildren<Pausable>().enabled = true;

            if (aisc.UIHealthCircle != null)
            {
                aisc.UIHealthCircle.Show();
            }

            aidc.transform.SetParent(null);
            aidc.transform.rotation = Quaternion.Euler(rot);

            aidc.transform.position = new Vector3(aidc.transform.position.x, transform.position.y, aidc.transform.position.z);

            Rigidbody r = aidc.GetComponent<Rigidbody>();
            r.isKinematic = false;
            r.AddForce(randomDir * force, ForceMode.Impulse);

            aidc.GetComponent<Collider>().enabled = true;
        }

        // Unreleased drones are moved to the player's height before their model dies.
        float yPosKill = Evdarel.GameView.Instance.LevelView.PlayerTransform.transform.position.y;

        for (int j = 0; j < droneMountPoints.Length; j++)
        {
            if (releasedMounts.Contains(j))
            {
                //the actors we take need to stay alive please :3 
                continue;
            }
            else
            {
                // kill the others 
                AISkyActor aisc = droneMountPoints[j].GetComponentInChildren<AISkyActor>();
                Vector3 pos = aisc.transform.position;
                pos.y = yPosKill;
                aisc.transform.position = pos;

                aisc.Model.Die();
            }
        }
    }

    /// <summary>
    /// Only a tail is removed; unlike TakeDamage, this credits no damage to the head.
    /// </summary>
    public void DestroySegment()
    {
        if (isLast)
        {
            head.RemoveSegment(this);
            head.UpdateTail();
        }
    }
    /// <summary>
    /// Drones are released first, while all mounts still exist, before the tail reshaping destroys
    /// mount children.
    /// </summary>
    public void MakeTailSegment()
    {
        setDronesFree();
        makeTailSegment();
    }
    public void MarkAsTail()
    {
        isLast = true;
    }

    private void makeTailSegment()
    {
        // Destroy takes effect at the end of the frame, so GetChild(2) still names the original
        // third child.
        Destroy(droneMountHolder.GetChild(0).gameObject);
        Destroy(droneMountHolder.GetChild(2).gameObject);

        sharkThingy.transform.localPosition = new Vector3(0, 0.4f, -16);
        sharkThingy.transform.localRotation = Quaternion.Euler(-72, 0f, 0);

        MarkAsTail();
    }

    /// <summary>
    /// Ignored unless this is the tail. The first time health reaches zero, running coroutines stop
    /// and the head's AISkyActor is attacked for myHealthPart by Player0 under the single-player
    /// default style, otherwise by PlayerCoop. The head then drops this segment and updates its
    /// tail.
    /// </summary>
    public void TakeDamage(float dmg)
    {
        if (isLast)
        {
            realHealth -= dmg;
            Flash(0.2f, 0.5f, weakPoint);
            if (!destroyed && realHealth <= 0)
            {
                StopAllCoroutines();
                if (GameView.Instance.Style.CurrentPlayerStyle==PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
                { 
                head.GetComponent<AISkyActor>().GotAttackedBy(Evdarel.GameView.Instance.LevelView.Player0, myHealthPart, true);
                }
                else
                {
                    head.GetComponent<AISkyActor>().GotAttackedBy(Evdarel.GameView.Instance.LevelView.PlayerCoop, myHealthPart, true);
                }
                destroyed = true;
                head.RemoveSegment(this);
                head.UpdateTail();
            }
        }
    }

    public void FireSalves(int salveCount, bool rightSide)
    {
        int firstIndex = 0;
        // With four active drones the right side fires from indices 0 and 1, and the left from 2
        // and 3.
        int lastIndex = Mathf.FloorToInt(activeDrones.Length / 2);
        if (!rightSide)
        {
            firstIndex = lastIndex;
            lastIndex = activeDrones.Length;
        }
        for (int i = firstIndex; i < lastIndex; i++)
        {
            // Skips indices beyond the mount array, missing mounts and tail segments.
            if (droneMountPoints.Length > activeDrones[i]
                && droneMountPoints[activeDrones[i]] != null
                && !isLast)
            {
                StartCoroutine(shootSalves(salveCount, droneMountPoints[activeDrones[i]].gameObject));
            }
        }
    }

    /// <summary>
    /// One salvo is a trigger press, a wait of the weapon's ShotCoolDown and a release; before each
    /// salvo it waits while the game is not in the LEVEL state.
    /// </summary>
    private IEnumerator shootSalves(int salveCount, GameObject mountPoint)
    {
        IWeaponView wv = mountPoint.GetComponentInChildren<IWeaponView>();

        for (int i = 0; i<salveCount; i++)
        {
            while (GameView.Instance.CurrentState != GameModel.State.LEVEL)
            {
                yield return null;
            }
            wv.ShootTrigger(true, 1f, true);
            yield return new WaitForSeconds(wv.ShotCoolDown);
            wv.ShootTrigger(false, 1f, false);
        }
    }
}
