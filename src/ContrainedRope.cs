/*
 * Builds and drives a physics rope between a source transform and a target: a chain of GameObjects
 * instantiated from the RopeJoint prefab, each linked to a neighbour through its
 * ConfigurableJoint, whose linear limit sets the slack per link. Ini spaces the joints along the
 * source-to-target line, and ConnectJoints wires them either from the source toward a dragged
 * target or from a kinematic end on the target back to the source. getJointStep runs for each
 * created joint and also recomputes the shared _ropeLength and _ropeTargetLength that
 * FixedUpdate's pull-in, ShortenRope, EnlargeRope and the tightness check read. Attach rebuilds
 * the chain through DeleteRope and ReIni, and ConstrainedRopeJoint forwards deletion to its owning
 * rope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.HarpoonRope;
using Evdarel.SoundFX;
using JetBrains.Annotations;
using UnityEngine;


[RequireComponent(typeof (LineRenderer))]
public class ConstrainedRope : MonoBehaviour
{
    /// <summary>
    /// Ini creates JointCount - 1 joints, while getJointStep and the pull-in in FixedUpdate divide
    /// lengths by JointCount itself.
    /// </summary>
    public int  JointCount   = 5;
    /// <summary>
    /// Floor for each joint's linear limit; times JointCount it is also the floor of the target
    /// length in getJointStep.
    /// </summary>
    public float MinJointLength = 5f;
    public   GameObject RopeJoint;
    [SerializeField]
    private float _attachShorteningSpeed = 0.2f;
    [SerializeField]
    private float _additionalMaxLength = 12f;
    [SerializeField]
    private float _additionalShortenLength = 5f;
    [SerializeField][Range(0, 1)]
    private float _tightRopeRatio = .6f;
    public float SwingForce = 1.3f;
    /// <summary>
    /// Overwritten on every getJointStep call with the distance-based value from
    /// getProportionalDeBounce.
    /// </summary>
    public float AdditionalDeBounceLength = 2f;

    private List<GameObject>        joints;
    /// <summary>
    /// Set to 3 in OnEnable; OnLeftTrigger adds the dead zone to it to form the shortening floor.
    /// </summary>
    private float minimumLengthPlayer = 1f;
    private LineRenderer _renderer;
    public float CurrentDistance { get { return getRopeDistance(); }}
    public Transform source { get; private set; }
    public Transform target { get; private set; }
    public List<GameObject> Joints => joints;
    public bool RopeOnline => ropeOnline;
    public bool CanDragStuff => canDragStuff;
    /// <summary>
    /// Mass saved by makeDragable and restored by releaseDragable.
    /// </summary>
    private float originalDraggingMass;
    private GameObject    dragging;
    private bool canDragStuff;
    private GameObject ropeMount;
    /// <summary>
    /// Nominal rope length: getJointStep sets it to the target length plus half the total debounce
    /// slack, and ShortenRope and EnlargeRope change it by speed times the joint count.
    /// </summary>
    private float _ropeLength;
    /// <summary>
    /// Length the rope pulls in toward after Ini; FixedUpdate stops once _ropeLength is no longer
    /// above it.
    /// </summary>
    private float _ropeTargetLength;
    /// <summary>
    /// True from Ini until FixedUpdate first finds _ropeLength at or below _ropeTargetLength.
    /// </summary>
    private bool _attachShorten;
    [SerializeField]
    private SFXEffect _effect;
    /// <summary>
    /// Keeps the tight sound from restarting on each check while the rope stays tight.
    /// </summary>
    private bool _tight;
    /// <summary>
    /// Set by Ini and ReIni and cleared first thing in DeleteRope; FixedUpdate, SetRopeWeight,
    /// SetRopeRigidbody and the renderers check it.
    /// </summary>
    private bool ropeOnline;
    /// <summary>
    /// Sums the segment lengths between consecutive joints, giving the path length rather than the
    /// straight end-to-end distance; fewer than two joints give 0.
    /// </summary>
    private float getRopeDistance()
    {
        float length = 0f;
        for (int i = 0; i < joints.Count - 1; i++)
        {
            length += Vector3.Distance(joints[i].transform.position, joints[i + 1].transform.position);
        }

        return length;
    }

    [UsedImplicitly]
    void Awake()
    {
        _renderer = GetComponent<LineRenderer>();
    }


    void OnEnable()
    {
        minimumLengthPlayer = 3f;
    }


    void OnDisable()
    {
    }

    /// <summary>
    /// A positive trigger value pulls the rope in by value * 0.2 per call, down to a floor of
    /// minimumLengthPlayer plus a dead zone; input is ignored while the rope is offline or the game
    /// state is CRASH_HOME or DIVE.
    /// </summary>
    void OnLeftTrigger(object    sender, EventArgs<float> e)
    {
        if (!ropeOnline || Evdarel.GameView.Instance.CurrentState == GameModel.State.CRASH_HOME ||
            Evdarel.GameView.Instance.CurrentState == GameModel.State.DIVE)
        {
            return;
        }

        if (e.Value > 0f)
        {
            float deadzoneRadius = 10f;
            // When dragging, the dead zone becomes the magnitude of the bounds extents of the
            // first collider found on the target or its children, still at least 10. Example:
            // magnitude 14 gives totalLimit 3 + 14 = 17, which ShortenRope divides by 4 joints to
            // 4.25 and then raises to MinJointLength, 5.
            if (canDragStuff)
            {
                deadzoneRadius = target.GetComponentInChildren<Collider>().bounds.extents.magnitude;
                if (deadzoneRadius < 10f)
                {
                    deadzoneRadius = 10f;
                }
            }
            ShortenRope(e.Value * 0.2f, minimumLengthPlayer + deadzoneRadius);
        }
    }

    /// <summary>
    /// Replaces the target and rebuilds the whole chain through UpdateRope, so every joint
    /// GameObject is destroyed and recreated.
    /// </summary>
    public void Attach(GameObject attachable)
    {
        target = attachable.transform;
        UpdateRope();
    }


    /// <summary>
    /// Requires a non-null target. Tells any Detachable above the target and the source to let go;
    /// when dragging, it also frees the target's last child, launches it and destroys the target,
    /// then optionally deletes the rope.
    /// </summary>
    public void Detach(bool deleteRope = false)
    {
        if (target.GetComponentInParent<Detachable>() != null)
        {
            target.GetComponentInParent<Detachable>().DetachRope();
        }
        if (source != null && source.GetComponentInParent<Detachable>() != null)
        {
            source.GetComponentInParent<Detachable>().DetachRope();
        }

        if (canDragStuff)
        {
            // The velocity is read before the target is destroyed, and the thrown object is taken
            // to be the target's last child.
            Vector3 HarpoonVelocity = target.GetComponent<Rigidbody>().velocity;
            GameObject thrownDebris = target.transform.GetChild(target.transform.childCount - 1).gameObject;


            if (thrownDebris.GetComponent<Rigidbody>() != null)
            {
                // Loosens the hold so only Y position and X/Z rotation stay frozen.
                constrainRigidBody(thrownDebris.GetComponent<Rigidbody>(), false);
            }
            
            thrownDebris.transform.SetParent(null);
            
            if (Evdarel.GameView.Instance.LevelView != null) 
            {
                Destroy(target.gameObject);
            }
            if (thrownDebris.GetComponent<Rigidbody>())
            {
                // Impulse is mass times velocity times SwingForce, a velocity change of SwingForce
                // times the target's velocity. Example: mass 2, velocity (3,0,4) and SwingForce
                // 1.3 give impulse (7.8,0,10.4).
                thrownDebris.GetComponent<Rigidbody>().AddForce(thrownDebris.GetComponent<Rigidbody>().mass * HarpoonVelocity * SwingForce, ForceMode.Impulse);
            }
        }

        if (deleteRope)
        {
            DeleteRope();
        }
    }

    /// <summary>
    /// Casts a 10-unit ray toward the target from a point twice the stump-to-target offset behind
    /// the stump, returning the first collider hit or else the target's own collider. Example:
    /// stump (0,0,0) and target (1,0,0) cast from (-2,0,0) along +X.
    /// </summary>
    private Collider getStumpCollider(Vector3 stumpPos, GameObject target)
    {
        Vector3 dirToTarget = target.transform.position - stumpPos;
        Vector3 precisePos  = stumpPos - 2 * dirToTarget;
        Ray ray = new Ray(precisePos, dirToTarget);

        RaycastHit info;
        Physics.Raycast(ray.origin, ray.direction, out info, 10);
        if (info.collider != null)
        {
            return info.collider;
        }

        Collider coll = target.GetComponent<Collider>();
        return coll;
    }

    /// <summary>
    /// World point where ReIni places the source when the rope is rebuilt.
    /// </summary>
    private Vector3 hitPos;

    /// <summary>
    /// Starts a rope, deleting any existing one first. With canDrag, the target becomes the
    /// ropeMount's parent, so the dragged body is what the rope pulls. JointCount - 1 joints are
    /// created along the line and then wired; _attachShorten starts the pull-in in FixedUpdate.
    /// Returns true in every case.
    /// </summary>
    public bool Ini(Transform source, Transform target, GameObject ropeMount, Vector3 _hitPos, bool canDrag = true, float overshoot = 0f)
    {
        hitPos = _hitPos;
        if (joints != null && joints.Count > 0)
        {
            DeleteRope();
        }

        _attachShorten = true;

        this.target = target;
        this.source = source;
        canDragStuff = canDrag;
        this.ropeMount = ropeMount;
        if (canDrag)
        {
            this.target = ropeMount.transform.parent.transform;
        }

        joints = new List<GameObject>();

        // Each AddJoint also calls getJointStep, so _ropeLength and _ropeTargetLength reflect the
        // source and target positions at this moment.
        for (int i = 0; i < JointCount - 1; i++)
        {
            AddJoint();
        }

        // On a fresh call ropeOnline is still false here, so ConnectJoints skips its unparenting
        // loop and its SetRopeRigidbody call changes nothing on this first wiring.
        ConnectJoints(ropeMount, canDrag);

        ropeOnline = true;
        return ropeOnline;
    }

    /// <summary>
    /// Rebuilds the chain from saved positions in reverse. The source itself, moved to hitpos,
    /// becomes element 0; new joints follow at the saved positions from last to second, each
    /// connected to the one before; a final joint at pos[0] carries the target as a child, giving
    /// pos.Length + 1 entries. reverse only swaps the stored source and target fields, and the code
    /// below still uses the parameters as given.
    /// </summary>
    private void ReIni(Transform source, Transform target, Vector3[] pos, Vector3 hitpos, bool reverse = false)
    {
        if (!reverse)
        {
            this.target = target;
            this.source = source;
        }
        else
        {
            this.target = source;
            this.source = target;
        }

        joints = new List<GameObject>();

        source.transform.position = hitpos;
        joints.Add(source.gameObject);
        // Stops one short so pos[0] is left for the target joint. Example: 4 saved positions give
        // joints at pos[3], pos[2] and pos[1], then the target joint at pos[0].
        for (int i = 0; i < pos.Length - 1; i++)
        {
            AddJointAtPosition(joints[i].GetComponent<Rigidbody>(), pos[pos.Length - i - 1]);
        }

        GameObject nextJoint = Instantiate(RopeJoint, pos[0], Quaternion.identity);
        nextJoint.name = "Target Joint " + joints.Count;
        // No linear limit is set on the target joint, so it keeps the prefab's value.
        nextJoint.GetComponent<ConfigurableJoint>().connectedBody = joints[joints.Count - 1].GetComponent<Rigidbody>();

        target.SetParent(nextJoint.transform);
        if (target.GetComponent<Rigidbody>() != null)
        {
            // Held kinematic at mass 0.01 until releaseDragable undoes it.
            makeDragable(target.gameObject);
        }

        joints.Add(nextJoint);
        ropeOnline = true;
    }

    /// <summary>
    /// Shifts the target within its parent so the given world point lands on the parent's origin:
    /// localPosition becomes minus that point's local offset after scale and rotation. The target
    /// needs a parent, such as the target joint ReIni creates.
    /// </summary>
    public void PositionTarget(Vector3 hitpoint)
    {
        Vector3 targetPosOnHitPoint = target.transform.InverseTransformPoint(hitpoint);
        target.transform.localPosition = -1f * (target.transform.localRotation * Vector3.Scale(target.transform.localScale, targetPosOnHitPoint));
    }

    /// <summary>
    /// Returns false as soon as the bend between two consecutive segments exceeds maxAngle degrees,
    /// drawing those segments in the editor; returns true when no bend does, including for fewer
    /// than three joints.
    /// </summary>
    public bool IsApplyingForce(float maxAngle)
    {
        for (int i = 1; i < joints.Count - 1; i++)
        {
            Vector3 dirA  = joints[i - 1].transform.position - joints[i].transform.position;
            Vector3 dirB  = joints[i].transform.position     - joints[i + 1].transform.position;
            float   Angle = Vector3.Angle(dirA, dirB);

            if (Angle > maxAngle)
            {
                Debug.DrawLine(joints[i - 1].transform.position, joints[i].transform.position, Color.yellow);
                Debug.DrawLine(joints[i].transform.position,     joints[i + 1].transform.position, Color.red);
                return false;
            }
        }

        return true;
    }


    /// <summary>
    /// Tight when squared end-to-end distance over squared _ropeLength exceeds _tightRopeRatio.
    /// Example: _ropeLength 51 and ends 40 apart give 1600 / 2601, about 0.62, above 0.6. The sound
    /// starts only on entering the tight state while not already playing, and is stopped on every
    /// slack check.
    /// </summary>
    public bool RopeDistanceRatio()
    {
        Vector3 currentRopeVector = joints[joints.Count - 1].transform.position - joints[0].transform.position;
        float sqMag = currentRopeVector.sqrMagnitude;
        float ratio = sqMag / (_ropeLength * _ropeLength);
        if (ratio > _tightRopeRatio)
        {
            if(_effect!=null && !_effect.AudioSFX.isPlaying && !_tight)
            {
                _tight = true;
                _effect.Play();
            }
            return true;
        }
        else
        {
            _tight = false;
            if(_effect!=null)
            {
                _effect.Stop();
            }
            return false;
        }
    }

    /// <summary>
    /// Adds a joint with no connected body.
    /// </summary>
    private void AddJointAtPosition(Vector3 pos)
    {
        AddJointAtPosition(null, pos);
    }

    /// <summary>
    /// Each call runs getJointStep, which also resets _ropeLength, _ropeTargetLength and
    /// AdditionalDeBounceLength from the current positions.
    /// </summary>
    private void AddJointAtPosition(Rigidbody hookedOn, Vector3 pos, bool isLast = false)
    {
        GameObject newJoint = Instantiate(RopeJoint, pos, Quaternion.identity);
        newJoint.name = "Joint_" + joints.Count;

        joints.Add(newJoint);

        ConfigurableJoint cj = newJoint.GetComponent<ConfigurableJoint>();

        if (hookedOn != null)
        {
            cj.connectedBody = hookedOn;
        }

        SoftJointLimit l = new SoftJointLimit();
        l.limit      = getJointStep();
        cj.linearLimit = l;
    }

    /// <summary>
    /// Makes a kinematic joint pinned at the source's origin as a child of the source and appends
    /// it to joints.
    /// </summary>
    private GameObject CreateFirstJoint()
    {
        var sourcePos  = source.transform.position;
        var targetPos  = target.position;
        var dir        = (targetPos - sourcePos).normalized;
        var hook       = Instantiate(RopeJoint, sourcePos, Quaternion.identity);
        hook.name = "Joint_First";

        joints.Add(hook);

        hook.GetComponent<Rigidbody>().isKinematic = true;

        ConfigurableJoint cj = hook.GetComponent<ConfigurableJoint>();

        SoftJointLimit l = new SoftJointLimit();
        l.limit      = getJointStep();
        cj.linearLimit = l;

        hook.transform.SetParent(source);
        hook.transform.localPosition = Vector3.zero;

        return hook;
    }


    /// <summary>
    /// Rewires existing joints like ConnectJoints, but when dragging it pins joint 0 with
    /// constrainRigidBody instead of making it kinematic, and leaves the target's mass and drag
    /// unchanged. newTarget, if given, replaces the target first.
    /// </summary>
    public void ReConnect(bool canDrag, Transform newTarget = null)
    {
        if (ropeOnline)
        {
            foreach (GameObject j in joints)
            {
                j.transform.SetParent(null);
                j.GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        if (newTarget != null)
        {
            target = newTarget;
        }

        if (canDrag)
        {
            for (int i = 0; i < joints.Count - 1; i++)
            {
                joints[i].GetComponent<ConfigurableJoint>().connectedBody = joints[i + 1].GetComponent<Rigidbody>();
            }

            joints[0].transform.SetParent(source.transform);
            joints[0].transform.localPosition = Vector3.zero;
            constrainRigidBody(joints[0].GetComponent<Rigidbody>());

            joints[joints.Count - 1].GetComponent<ConfigurableJoint>().connectedBody = target.GetComponent<Rigidbody>();

            joints[joints.Count - 1].transform.position = ropeMount.transform.position;
            if (target.GetComponent<Rigidbody>() != null)
            {
                target.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
        else
        {
            for (int i = joints.Count - 1; i > 0; i--)
            {
                joints[i].GetComponent<ConfigurableJoint>().connectedBody = joints[i - 1].GetComponent<Rigidbody>();
            }

            joints[joints.Count - 1].transform.SetParent(target);
            joints[joints.Count - 1].transform.position              = ropeMount.transform.position;
            joints[joints.Count - 1].GetComponent<Rigidbody>().isKinematic = true;

            joints[0].GetComponent<ConfigurableJoint>().connectedBody = source.GetComponent<Rigidbody>();

            SetRopeRigidbody(.1f, .1f, .1f);
        }
    }

    /// <summary>
    /// catched leaves only Y rotation free, pinning the body in place; otherwise X/Z position and Y
    /// rotation stay free, so the body can slide and turn on the horizontal plane.
    /// </summary>
    private void constrainRigidBody(Rigidbody R, bool catched = true)
    {
        if (catched)
        {
            R.constraints = RigidbodyConstraints.FreezeRotationZ |
                            RigidbodyConstraints.FreezeRotationX |
                            RigidbodyConstraints.FreezePositionZ |
                            RigidbodyConstraints.FreezePositionY |
                            RigidbodyConstraints.FreezePositionX;
        }
        else
        {
            R.constraints = RigidbodyConstraints.FreezeRotationX | 
                            RigidbodyConstraints.FreezeRotationZ | 
                            RigidbodyConstraints.FreezePositionY;
        }
    }


    /// <summary>
    /// Dragging wiring: each joint pulls the next, joint 0 is a kinematic child of the source, and
    /// the last joint sits at ropeMount connected to the target's body. Otherwise the direction
    /// flips: each joint hangs on the previous one, the last joint is a kinematic child of the
    /// target at ropeMount, and joint 0 hangs on the source's body.
    /// </summary>
    public void ConnectJoints(GameObject ropeMount, bool canDrag= false)
    {
        // Unparents and frees joints from an earlier wiring so they can be re-anchored.
        if (ropeOnline)
        {
            foreach (GameObject j in joints)
            {
                j.transform.SetParent(null);
                j.GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        if (canDrag)
        {
            for (int i = 0; i < joints.Count - 1; i++)
            {
                joints[i].GetComponent<ConfigurableJoint>().connectedBody = joints[i + 1].GetComponent<Rigidbody>();
            }

            joints[0].transform.SetParent(source.transform);
            joints[0].transform.localPosition = Vector3.zero;
            joints[0].GetComponent<Rigidbody>().isKinematic = true;

            joints[joints.Count - 1].GetComponent<ConfigurableJoint>().connectedBody = target.GetComponent<Rigidbody>();

            joints[joints.Count - 1].transform.position = ropeMount.transform.position;
            target.GetComponent<Rigidbody>().isKinematic = false;
            // jointTarget is the object Ini made the target for dragging. Its mass becomes the sum
            // of all Rigidbodies under it, its own included. Example: its own mass 1 and a child
            // of 4 give 5.
            GameObject jointTarget = ropeMount.transform.parent.gameObject;
            float mass = 0;
            foreach (Rigidbody r in jointTarget.GetComponentsInChildren<Rigidbody>())
            {
                mass += r.mass;
            }

            jointTarget.GetComponent<Rigidbody>().mass = mass;
            jointTarget.GetComponent<Rigidbody>().drag = .7f;
        }
        else
        {
            for (int i = joints.Count - 1; i > 0; i--)
            {
                joints[i].GetComponent<ConfigurableJoint>().connectedBody = joints[i - 1].GetComponent<Rigidbody>();
            }

            joints[joints.Count - 1].transform.SetParent(target);
            joints[joints.Count - 1].transform.position              = ropeMount.transform.position;
            joints[joints.Count - 1].GetComponent<Rigidbody>().isKinematic = true;

            // Slopes interior joints in Y only, linearly from the source height toward the mount.
            // Example: 4 joints, source y 0 and mount y 8 move joint 2 to y 4 and joint 1 to y 2.
            for (int i = joints.Count - 2; i >= 1; i--)
            {
                Vector3 jointVector = joints[i].transform.position;
                Vector3 sourceVec   = source.position;
                jointVector.y = Mathf.Lerp(sourceVec.y, ropeMount.transform.position.y, (float) i / joints.Count);
                joints[i].transform.position = jointVector;
            }

            joints[0].GetComponent<ConfigurableJoint>().connectedBody = source.GetComponent<Rigidbody>();

            SetRopeRigidbody(.1f, .1f, .1f);
        }
    }

    private void setSourceRigidbody(float mass)
    {
        source.gameObject.GetComponent<Rigidbody>().mass = mass;
    }

    /// <summary>
    /// Does nothing while the rope is offline.
    /// </summary>
    public void SetRopeWeight(float jointWeight)
    {
        if (!ropeOnline)
        {
            return;
        }

        foreach (GameObject g in joints)
        {
            g.GetComponent<Rigidbody>().mass = jointWeight;
        }
    }

    /// <summary>
    /// Applies only when the rope is online and has joints.
    /// </summary>
    public void SetRopeRigidbody(float mass, float drag, float angularDrag)
    {
        if (ropeOnline && joints != null && joints.Count>0 )
        {
            foreach (GameObject g in joints)
            {
                g.GetComponent<Rigidbody>().mass         = mass;
                g.GetComponent<Rigidbody>().drag         = drag;
                g.GetComponent<Rigidbody>().angularDrag = angularDrag;
            }
        }
    }

    /// <summary>
    /// Also lifts the constraints that ReConnect puts on joint 0 through constrainRigidBody.
    /// </summary>
    public void Unconstrain()
    {
        foreach (GameObject g in joints)
        {
            g.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Places the new joint getJointStep times the current joint count along the source-to-target
    /// direction, so the first joint sits at the source. Example: a step of 13.2 puts joints 0,
    /// 13.2, 26.4 and 39.6 units out. Links are set later by ConnectJoints.
    /// </summary>
    private void AddJoint(float overshoot=0f)
    {
        var sourcePos  = source.position;
        var targetPos  = target.position;
        var dir        = (targetPos - sourcePos).normalized;
        GameObject hook = null;

        hook = Instantiate(RopeJoint, sourcePos + dir * getJointStep() * joints.Count, Quaternion.identity);
        
        hook.name = "Joint_" + joints.Count;

        joints.Add(hook);

        ConfigurableJoint cj = hook.GetComponent<ConfigurableJoint>();

        SoftJointLimit l = new SoftJointLimit();
        l.limit      = getJointStep();
        cj.linearLimit = l;
    }


    /// <summary>
    /// While dragging, turns the mount's parent to face along the last segment, from the last joint
    /// toward the mount; skipped when they are within about 0.32 units (squared 0.1), where the
    /// look direction would be degenerate.
    /// </summary>
    private void UpdateTargetRotation()
    {
        if (canDragStuff)
        {
            Transform mount = ropeMount.transform.parent;
            Vector3 dir = ropeMount.transform.position - joints[joints.Count - 1].transform.position;
            if (dir.sqrMagnitude <= .1f)
            {
                return;
            }

            Quaternion newLocalRot = Quaternion.LookRotation(dir, Vector3.up);

            mount.transform.rotation = newLocalRot;
        }
    }

    /// <summary>
    /// Straight polyline through the joints, plus the target's HarpoonRopeMount child when present;
    /// if any joint is destroyed, the whole rope is deleted instead.
    /// </summary>
    private void UpdateLineRenderer()
    {
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < joints.Count; i++)
        {
            if (joints[i] == null)
            {
                DeleteRope();
                    return;
            }
            points.Add(joints[i].transform.position);
        }

        if (target !=null && target.transform.Find("HarpoonRopeMount") != null)
        {
            points.Add(target.transform.Find("HarpoonRopeMount").transform.position);
        }

        if (ropeOnline)
        {
            _renderer.enabled       = true;
            _renderer.positionCount = points.Count;
            _renderer.SetPositions(points.ToArray());
        }
        else
        {
            _renderer.enabled = false;
        }
    }

    /// <summary>
    /// Smooth polyline through source, joints and ropeMount via Interpolate.NewCatmullRom.
    /// DeleteRope calls this after clearing ropeOnline, so the early return hides the renderer, and
    /// a destroyed joint found here leads into DeleteRope without looping back.
    /// </summary>
    private void UpdateLineRendererInterpolated()
    {
        if (!ropeOnline)
        {
            // Unity's overloaded null check skips the renderer when this component has already
            // been destroyed.
            if (this != null)
            {
                _renderer.enabled = false;
            }

            return;
        }

        List<Transform> points = new List<Transform>() {source};
        for (int i = 0; i < joints.Count; i++)
        {
            if (joints[i] == null)
            {
                DeleteRope();
                    return;
            }
            points.Add(joints[i].transform);
        }

        if (ropeMount != null)
        {
            points.Add(ropeMount.transform);
        }

        var interpolatedPoints = Interpolate.NewCatmullRom(points.ToArray(), 4, false);
        var result             = interpolatedPoints.ToArray();

        _renderer.enabled       = true;
        _renderer.positionCount = result.Length;
        _renderer.SetPositions(result);
    }


    /// <summary>
    /// Positions are captured before DeleteRope empties the list; ReIni then rebuilds from them in
    /// reverse order.
    /// </summary>
    private void UpdateRope()
    {
        Vector3[] jointPos = getCurrentJointPos();
        DeleteRope();
        ReIni(source, target, jointPos, hitPos);
    }

    private Vector3[] getCurrentJointPos()
    {
        List<Vector3> jointPos = new List<Vector3>();
        for (int i = 0; i < joints.Count; i++)
        {
            jointPos.Add(joints[i].transform.position);
        }

        return jointPos.ToArray();
    }

    private void makeDragable(GameObject go)
    {
        dragging = go.transform.gameObject;

        if (dragging.GetComponent<Rigidbody>() != null)
        {
            dragging.GetComponent<Rigidbody>().isKinematic = true;

            originalDraggingMass                        = dragging.GetComponent<Rigidbody>().mass;
            dragging.GetComponent<Rigidbody>().mass = .01f;
        }
    }

    /// <summary>
    /// Restores what makeDragable changed, if the object still exists.
    /// </summary>
    private void releaseDragable()
    {
        if (dragging != null && dragging.GetComponent<Rigidbody>() != null)
        {
            dragging.GetComponent<Rigidbody>().mass        = originalDraggingMass;
            dragging.GetComponent<Rigidbody>().isKinematic = false;
        }
    }
    

    /// <summary>
    /// Destroys the body held by the last joint unless its Detachable says to keep it, then all
    /// joints. Destroyed joints and an empty or missing list are skipped.
    /// </summary>
    public void DeleteRope()
    {  
        // Cleared first so the closing UpdateLineRendererInterpolated call hides the renderer.
        ropeOnline = false;

        // In the dragging wiring the last joint's connectedBody is the target's body; in the other
        // wirings it is the previous joint.
        Rigidbody dropBody = joints != null && joints.Count > 0 && joints.Last() != null ? joints.Last().GetComponent<ConfigurableJoint>().connectedBody : null;
        if (dropBody != null)
        {
            Detachable dropdown = dropBody.gameObject.GetComponent<Detachable>();
            if (dropdown == null || dropdown.destroyOnUnhookDetached) Destroy(dropBody.gameObject);
        }

        for (int i = 0; joints != null && i < joints.Count; i++)
        {
            if (joints[i] != null)
            {
                Destroy(joints[i].gameObject);
            }
        }

        if (joints != null)
        {
            joints.Clear();
        }

        UpdateLineRendererInterpolated();
        if(_effect!=null)
        {
            _effect.Stop();
        }
    }

    /// <summary>
    /// Needs a non-empty chain. Reads joints[0]'s limit, subtracts speed and writes the result to
    /// every joint, so all joints end up equal. The floor, the larger of totalLimit / joints.Count
    /// and MinJointLength, is checked before subtracting, so the limit can end up to one speed
    /// below it. Example: limit 5.1, floor 5 and speed 0.2 give 4.9, then no further change.
    /// </summary>
    public void ShortenRope(float speed = .1f, float totalLimit = 1f)
    {
        float minLimit = Mathf.Max(totalLimit / joints.Count, MinJointLength);


        if (joints[0].GetComponent<ConfigurableJoint>().linearLimit.limit > minLimit)
        {
            SoftJointLimit l = new SoftJointLimit();
            l.limit      = joints[0].GetComponent<ConfigurableJoint>().linearLimit.limit - speed;

            // Keeps _ropeLength in step with the limits: one speed per joint.
            _ropeLength -= speed * joints.Count;
            for (int i = 0; i < joints.Count; i++)
            {
                joints[i].GetComponent<ConfigurableJoint>().linearLimit = l;
            }
        }
    }

    /// <summary>
    /// Mirror of ShortenRope with a fixed ceiling of 20, checked before adding, so 19.95 plus 0.1
    /// gives 20.05.
    /// </summary>
    public void EnlargeRope(float speed = 0.1f)
    {
        if (joints[0].GetComponent<ConfigurableJoint>().linearLimit.limit < 20)
        {
            SoftJointLimit l = new SoftJointLimit();
            l.limit      = joints[0].GetComponent<ConfigurableJoint>().linearLimit.limit + speed;
            _ropeLength      += speed * joints.Count;
            for (int i = 0; i < joints.Count; i++)
            {
                joints[i].GetComponent<ConfigurableJoint>().linearLimit = l;
            }
        }
    }

    /// <summary>
    /// Runs the rope once per physics step while online. Example pull-in after Ini at distance 41
    /// with defaults: _ropeLength 51, target 36, 4 joints and speed 0.2; each step takes 0.8 off
    /// _ropeLength, so it takes about 19 steps, with the limit falling from 13.2 to 9.4.
    /// </summary>
    void FixedUpdate()
    {
        if (ropeOnline)
        {
			UpdateLineRendererInterpolated();
            UpdateTargetRotation();
            RopeDistanceRatio();
            if(_attachShorten && _ropeTargetLength<_ropeLength)
            {
                // ShortenRope divides this per-joint length again by the joint count, so in that
                // example, 7.2 / 4 = 1.8, the floor is MinJointLength.
                ShortenRope(_attachShorteningSpeed, _ropeTargetLength/JointCount);
            }
            else
            {
                _attachShorten = false;
            }
        }
    }


    /// <summary>
    /// Besides returning the per-joint limit, overwrites AdditionalDeBounceLength,
    /// _ropeTargetLength and _ropeLength. Example with defaults at distance 41: debounce 6, target
    /// max(41 - 5, 25) = 36, _ropeLength 36 + 5 * 6 / 2 = 51, step max(36 / 5 + 6, 5) = 13.2.
    /// </summary>
    private float getJointStep()
    {
        AdditionalDeBounceLength = getProportionalDeBounce();
        var distVec = source.transform.position - target.transform.position;
        _ropeTargetLength = Mathf.Max(distVec.magnitude-_additionalShortenLength, MinJointLength * JointCount);

        _ropeLength = _ropeTargetLength + JointCount * AdditionalDeBounceLength / 2;

        return Mathf.Max(_ropeTargetLength / JointCount + AdditionalDeBounceLength, MinJointLength);
    }

    /// <summary>
    /// Grows linearly from 0 at 2 units apart to _additionalMaxLength at 80, clamped outside that
    /// range; 41 units gives half, 6 with the default 12.
    /// </summary>
    private float getProportionalDeBounce()
    {
        float dist = Vector3.Distance(target.position, source.position);
        float minDist = 2f;
        float maxDist = 80;
                
        float lerpVal = Mathf.InverseLerp(minDist, maxDist,dist);
        return Mathf.Lerp(0f, _additionalMaxLength, lerpVal);

    }
    
}


/// <summary>
/// Per-joint helper that forwards deletion to the owning rope through parentRef, which Delete needs
/// set.
/// </summary>
public class ConstrainedRopeJoint : MonoBehaviour
{
    [HideInInspector]
    public ConstrainedRope parentRef;
    [HideInInspector]
    public bool            noDestroy;
    private void OnDestroy()
    {
    }


    void OnDisable()
    {
    }

    public void Delete()
    {
        parentRef.DeleteRope();
    }

    private void detache()
    {
        // Deletes the rope only when noDestroy is off, the owner is known and this joint has
        // children.
        if (!noDestroy && parentRef != null && transform.childCount > 0)
        {
             parentRef.DeleteRope();
        }
    }
}
