/*
 * Drives the head of a segmented boss whose body segments are kept in MySegments, with index 0 at
 * the front and the last entry acting as the tail. Each physics step it derives speed and
 * acceleration from position changes, sorts the player into left/right and front/back relative to
 * the head, and on fixed intervals may fire drone salvos segment by segment or drop a mine from
 * the tail. RemoveSegment and UpdateTail change the body; after a change, turn angle and mass are
 * recomputed from the number of live segments against the count Awake recorded. Start closes the
 * level's active portal and OnDestroy reopens it, while a line is drawn to a portal every frame.
 */
using Evdarel;
using CydaNix.Util;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ActionAI.Core.AIControllers;
using Actors.ActionAI;
using UnityEngine;

/// <summary>
/// Main class of the snake boss
/// </summary>
public class SnakeFollowMain : MonoBehaviour, IFollowTransform
{
    /// <summary>
    /// Filled in by updateRelativePlayerPosition: the X field holds LEFT or RIGHT and the Z field
    /// holds FRONT or BACK.
    /// </summary>
    private enum RelativePlayerPositionEnum
    {
        FRONT,
        BACK,
        LEFT,
        RIGHT
    }

    [SerializeField] private Transform anchorTransform;


    [SerializeField] private int chainSegmentCount = 10;

    [SerializeField] private float segmentDistance = 2f;



    [SerializeField] private GameObject chainSegmentPrefab;

    [SerializeField] private GameObject chainTailPrefab;

    /// <summary>
    /// Rigidbody mass is this value plus additionalMassPerSegment for each live segment; for
    /// example, 5 + 10 × 2 = 25.
    /// </summary>
    [SerializeField] private float baseMass = 5f;

    [SerializeField] private float additionalMassPerSegment = 2f;



    private Vector3 lastPos;

    /// <summary>
    /// This is the squared distance moved in one physics step, not a speed in units per second.
    /// </summary>
    private float speed;
    private float lastSpeed;
    /// <summary>
    /// Recorded in Awake and used by getTurnAngle as the count at which the body is considered
    /// full.
    /// </summary>
    private int initalSegmentsCount;

    [SerializeField] private float initalSegmentRotationDelay = 0.4f;



    /// <summary>
    /// Chance that one salvo check actually fires, rolled once every salveShootCheckIntervall
    /// seconds.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] private float salveShootingProbability = .2f;

    [SerializeField] private float salveShootCheckIntervall = 2f;

    [SerializeField] private float seaMineDropCheckIntervall = 2f;

    private float acceleration;

    public List<SnakeFollowSegment> MySegments;

    private LineRenderer portalConnection;

    private PortalManagerView portalOnLevel;

    private float lastSalveShootCheck;

    private float lastSeaMineDropCheck;

    [SerializeField] private int salvesCount = 1;

    public GameObject MineShotPrefab;

    private AIPlaneController myPlaneController;

    private AISkyActor myAI;

    private Rigidbody myRigid;

    private RelativePlayerPositionEnum relativePlayerPositionX;
    private RelativePlayerPositionEnum relativePlayerPositionZ;

    [Range(0f, 1f)] public float LinearRotationDampen = 1f;

    [Range(0f, 1f)] public float LinearMovementDampen = 1f;

    [SerializeField] private float
        minTurnAngle = 1f; // Minimum turn the boss can do, hit at the start of the fight, when more segments exist

    [SerializeField]
    private float maxTurnAngle = 60f;
    
    /// <summary>
    /// Degrees added around world Y on every physics step in which contact with a non-actor
    /// collider continues.
    /// </summary>
    [SerializeField] private float _collisionRotation = 2f;

    public Transform AnchorTransform => anchorTransform;

    public Transform MyTransform => transform;

    public GameObject ChainSegmentPrefab => chainSegmentPrefab;

    public GameObject ChainTailPrefab => chainTailPrefab;

    public int ChainSegmentCount => chainSegmentCount;

    public float SegmentDistance => segmentDistance;

    public float Speed => speed;

    public float Acceleration => acceleration;

    /// <summary>
    /// Fewer live segments allow sharper turns. For example, with an initial count of 10 and 5
    /// left, InverseLerp gives 0.5, so the weight is 1 − 0.5 = 0.5 and the angle is Lerp(1, 60,
    /// 0.5) = 30.5. A full body gives minTurnAngle and no segments gives maxTurnAngle, since
    /// InverseLerp clamps.
    /// </summary>
    private float getTurnAngle()
    {
        int mySegments = countSegments();
        float normalizedSegmentsCount = 1 - Mathf.InverseLerp(0, initalSegmentsCount, mySegments);
        float turnAngle = Mathf.Lerp(minTurnAngle, maxTurnAngle, normalizedSegmentsCount);
        return turnAngle;
    }

    private void Awake()
    {
        myAI = GetComponent<AISkyActor>();
        // MySegments must already hold the starting body at this point, because this count is the
        // baseline for all later turn-angle scaling.
        initalSegmentsCount = MySegments.Count;
        myRigid = GetComponent<Rigidbody>();
        myPlaneController = GetComponent<AIPlaneController>();
        lastPos = transform.position;
        setUpPortalConnection();
        myAI.Model.OnDeath += onDeath;
    }

    private void onDeath()
    {
        // Records the boss as defeated under the display name taken from its child EnemyNotifier.
        string bossName = GetComponentInChildren<EnemyNotifier>().DisplayName;
        GameView.Instance.GameStatusManager.AddDefeatedBoss(bossName);
    }

    private void OnDestroy()
    {
        myAI.Model.OnDeath -= onDeath;
        OpenPortalManually();

        // Destroys the segment objects still in the list, skipping entries that were already
        // destroyed.
        for (int i = 0; i < MySegments.Count; i++)
        {
            if (MySegments[i] != null)
            {
                Destroy(MySegments[i].gameObject);
            }
        }
    }

    /// <summary>
    /// A player on the right fires the right side, otherwise the left side. A player in front
    /// starts the sequence at the tail (last index), and a player behind starts it at the front.
    /// Nothing fires unless the random roll passes.
    /// </summary>
    private void checkSalveShooting()
    {
        bool fireOnRightSide = true;
        bool fireInFront = true;
        if (relativePlayerPositionX == RelativePlayerPositionEnum.RIGHT)
        {
            fireOnRightSide = true;
        }
        else
        {
            fireOnRightSide = false;
        }

        if (relativePlayerPositionZ == RelativePlayerPositionEnum.FRONT)
        {
            fireInFront = false;
        }
        else
        {
            fireInFront = true;
        }

        if (evaluateSalveShooting())
        {
            fireDroneSalve(salvesCount, 0.2f, fireOnRightSide, fireInFront);
        }
    }

    private void updateRelativePlayerPosition()
    {
        // In the head's local space, positive x is right and positive z is forward. A value of
        // exactly zero counts as LEFT or BACK.
        Vector3 relativeplayerPosition = transform.InverseTransformPoint(GameView.Instance.LevelView.PlayerTransform.position);
        
        if (relativeplayerPosition.x > 0)
        {
            relativePlayerPositionX = RelativePlayerPositionEnum.RIGHT;
        }
        else
        {
            relativePlayerPositionX = RelativePlayerPositionEnum.LEFT;
        }

        if (relativeplayerPosition.z > 0)
        {
            relativePlayerPositionZ = RelativePlayerPositionEnum.FRONT;
        }
        else
        {
            relativePlayerPositionZ = RelativePlayerPositionEnum.BACK;
        }

    }

    private Vector3 getMyExtents()
    {
        // Half of the vector from the head to the last segment.
        Vector3 extents = (MySegments.LastOrDefault().transform.position - transform.position) / 2;
        return extents;
    }

    private void setUpPortalConnection()
    {
        portalConnection = GetComponentInChildren<LineRenderer>();
        portalOnLevel = FindObjectOfType(typeof(PortalManagerView)) as PortalManagerView;
        updatePortalConnection();
    }

    /// <summary>
    /// Called every frame from Update to keep the line's two points on the head and the portal
    /// found at setup. Nothing is drawn if no PortalManagerView existed.
    /// </summary>
    private void updatePortalConnection()
    {
        if (portalOnLevel == null) return;
        portalConnection.positionCount = 2;
        portalConnection.SetPosition(0, transform.position);
        portalConnection.SetPosition(1, portalOnLevel.transform.position);
    }

    private void Start()
    {
        // Sets the starting mass, begins the staggered drone rotation, then closes the active
        // portal until this boss is destroyed.
        updateRigidbodyMass();
        initalSegmentRotation();
        CloseDownPortalOnSameLayer();
    }

    private void OnCollisionStay(Collision other)
    {
        // Collisions with other sky actors do not turn the head.
        if (other.transform.GetComponent<ISkyActorView>() != null)
        {
            return;
        }

        transform.rotation = Quaternion.Euler(0, _collisionRotation, 0) * transform.rotation;
    }

    private void CloseDownPortalOnSameLayer()
    {
        if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.CurrentActivePortalTransform != null)
        {
            GameView.Instance.LevelView.CurrentActivePortalTransform.GetComponent<PortalManagerView>().ManualCloseDown();
        }
    }

    private void OpenPortalManually()
    {
        if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.CurrentActivePortalTransform != null)
        {
            GameView.Instance.LevelView.CurrentActivePortalTransform.GetComponent<PortalManagerView>().ManualOpenUp();
        }
    }

    private void initalSegmentRotation()
    {
        StartCoroutine(initalSegmentRotationRoutine());
    }

    /// <summary>
    /// The delay comes before each segment, so segment i starts rotating after (i+1) × delay. With
    /// 0.4 s, the third segment starts at 1.2 s. Null segments are skipped without waiting.
    /// </summary>
    private IEnumerator initalSegmentRotationRoutine()
    {
        for (int i = 0; i < MySegments.Count; i++)
        {
            if (MySegments[i].transform == null)
            {
                continue;
            }

            yield return new WaitForSeconds(initalSegmentRotationDelay);

            MySegments[i].RotateDrones(1);
        }
    }

    /// <summary>
    /// Removes the specified snake body segment and returns control over to the rest of the body.
    /// </summary>
    /// <param name="snakeFollowSegment"></param>
    public void RemoveSegment(SnakeFollowSegment snakeFollowSegment)
    {
        // The position is captured before destruction so the explosion appears where the segment
        // was.
        Vector3 segmentPosition = snakeFollowSegment.transform.position;
        // Stopping and disabling the segment keeps it from acting during the rest of the frame,
        // because Destroy only takes effect at the end of the frame.
        snakeFollowSegment.StopAllCoroutines();
        snakeFollowSegment.enabled = false;
        MySegments.Remove(snakeFollowSegment);
        if (ParticleSpawner.Instance != null)
        {
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, segmentPosition, null);
        }
        Destroy(snakeFollowSegment.gameObject);
        // The new last entry becomes the tail. When the list is empty, nothing is promoted.
        SnakeFollowSegment newTail = MySegments.LastOrDefault();
        
        if (newTail != null)
        {
            newTail.MakeTailSegment();
        }
    }

    /// <summary>
    /// Restarts the segment rotation and updates turn angle and mass after the body changed
    /// </summary>
    public void UpdateTail()
    {
        // This stops every coroutine on this component, including salvos in progress and the
        // rotation sequence. The rotation is restarted only while more than one segment remains.
        StopAllCoroutines();
        if (MySegments.Count > 1)
        {
            initalSegmentRotation();
            myPlaneController.MaxTurnAngle = getTurnAngle();
            updateRigidbodyMass();
        }
        else
        {
            // With one or no segments left, the head stops being invulnerable.
            GetComponent<AISkyActor>().Model.IsInvulnerable = false;
        }
    }

    private void updateRigidbodyMass()
    {
        // This local copy shadows the field, so the serialized base value is never changed.
        float baseMass = this.baseMass;
        for (int i = 0; i < MySegments.Count; i++)
        {
            if (MySegments[i] == null)
            {
                continue;
            }

            baseMass += additionalMassPerSegment;
        }

        myRigid.mass = baseMass;
    }


    /// <summary>
    /// Counts only non-null entries, because destroyed segments can still sit in the list.
    /// </summary>
    private int countSegments()
    {
        int segmentCount = 0;
        foreach (var snakeFollowSegment in MySegments)
        {
            if (snakeFollowSegment != null)
            {
                segmentCount++;
            }
        }

        return segmentCount;
    }

    private bool evaluateSalveShooting()
    {
        // A salvo fires when the roll is below salveShootingProbability.
        float decider = RealRandom.Next(0f, 1f);

        if (decider < salveShootingProbability)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Registers a body segment
    /// </summary>
    /// <param name="snakeFollowSegment"></param>
    public void AddSegment(SnakeFollowSegment snakeFollowSegment)
    {
        // Creates the list on first use so segments can register before it exists.
        if (MySegments == null)
        { 
            MySegments = new List<SnakeFollowSegment>();
        }
        
        MySegments.Add(snakeFollowSegment);
    }

    /// <summary>
    /// Only empties the list; the segment objects themselves are left in place.
    /// </summary>
    public void ClearSegments()
    {
        MySegments.Clear();
    }

    private void FixedUpdate()
    {
        lastSpeed = speed;
        // Speed is measured against the previous step's position. Acceleration is lastSpeed −
        // speed, so it is positive while the head slows down.
        speed = (lastPos - transform.position).sqrMagnitude;
        lastPos = transform.position;

        acceleration = lastSpeed - speed;

        updateRelativePlayerPosition();

        // Both timers start at zero, so the first check happens in the first physics step once
        // Time.time reaches the interval.
        if (Time.time >= lastSalveShootCheck + salveShootCheckIntervall)
        {
            lastSalveShootCheck = Time.time;
            checkSalveShooting();
        }

        if (Time.time >= lastSeaMineDropCheck + seaMineDropCheckIntervall)
        {
            lastSeaMineDropCheck = Time.time;
            checkForSeaMineDrop();
        }
    }

    /// <summary>
    /// A mine is spawned from the pool at the tail position when the player's hooked object lies
    /// under this boss's parent and the player is behind the head. The singleplayer default style
    /// checks Player0, and every other style checks PlayerCoop.
    /// </summary>
    private void checkForSeaMineDrop()
    {
        if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
        {
            if (GameView.Instance.LevelView.Player0.Hooked != null &&
                GameView.Instance.LevelView.Player0.Hooked.transform.IsChildOf(transform.parent) &&
                MySegments.LastOrDefault() != null &&
                relativePlayerPositionZ == RelativePlayerPositionEnum.BACK)
            {
                Transform mine = GameView.Instance.GetObjectFromPool(MineShotPrefab.gameObject,
                    MySegments.LastOrDefault().transform.position, Quaternion.identity).transform;
            }
        }
        else
        {
            if (GameView.Instance.LevelView.PlayerCoop.Hooked != null &&
                GameView.Instance.LevelView.PlayerCoop.Hooked.transform.IsChildOf(transform.parent) &&
                MySegments.LastOrDefault() != null &&
                relativePlayerPositionZ == RelativePlayerPositionEnum.BACK)
            {
                Transform mine = GameView.Instance.GetObjectFromPool(MineShotPrefab.gameObject,
                    MySegments.LastOrDefault().transform.position, Quaternion.identity).transform;
            }
        }
    }


    private void Update()
    {
        updatePortalConnection();
    }

    private void fireDroneSalve(int salves, float delay, bool rightSide, bool startInFront = true)
    {
        StartCoroutine(fireDroneSalveRoutine(salves, delay, rightSide, startInFront));
    }

    private IEnumerator fireDroneSalveRoutine(int salves, float delay, bool rightSide, bool startInFront)
    {
        // Forward order visits 0 to Count−1. Reverse order starts at Count−1 and, because of i >=
        // end with end = 0, goes down to index 0. With 10 segments that is 9 to 0.
        int start = 0;
        int end = MySegments.Count;
        int increment = 1;
        if (!startInFront)
        {
            start = MySegments.Count - 1;
            end = 0;
            increment = -1;
        }

        for (int i = start; increment > 0 ? i < end : i >= end; i = i + increment)
        {
            // The list can shrink during the waits, so an index that falls out of range ends the
            // salvo.
            if (i < 0 || i >= MySegments.Count)
            {
                break;
            }
            SnakeFollowSegment segment = MySegments[i];
            if (segment != null)
            {
                segment.FireSalves(salves, rightSide);
                // The wait follows only live segments, so null entries add no delay.
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
