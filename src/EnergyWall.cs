/*
 * Draws an electrified wall between two poles at the left and right faces of its BoxCollider and
 * damages whatever touches it. Awake hides the wall's own mesh, derives the pole points from the
 * collider size and builds lineCount child LineRenderers from pole to pole; Update then jitters
 * their inner points each frame. SetUp, which needs Awake to have run, picks the contact mode: a
 * solid bouncy collider or a trigger. Both modes route contacts into one handler that damages
 * actors on behalf of the owner and can destroy shots. Activate and Deactivate switch the
 * collider, the lines and the optional particle object together.
 */
using System.Collections.Generic;
using CydaNix.Util;
using UnityEngine;
using Evdarel;
using System;


public class EnergyWall : MonoBehaviour
{
    // Visuals
    private Evdarel.ISkyActorView owner;
    [Header("Visual Configuration")] [SerializeField]
    private Material lineMaterial;
    /// <summary>
    /// Pole points at zero height on the collider's left and right faces along local x;
    /// getPolePositions sets them before setUpLines reads them.
    /// </summary>
    private Vector3 planarPoleLeft;
    private Vector3 planarPoleRight;
    private BoxCollider myCollider;
    private MeshRenderer myMeshRenderer;
    private List<LineRenderer> myLines;
    /// <summary>
    /// The left and right endpoint picked for each line, appended in the same order as myLines.
    /// </summary>
    private List<Vector3> leftPolePos;
    private List<Vector3> rightPolePos;
    private bool letBulletsPass;

    [SerializeField]
    private GameObject myPFX;

    private bool linesSetUp = false;

    // Interaction
    [Header("Interaction Settings")] [SerializeField]
    private bool hardCollider = true;
    /// <summary>
    /// Becomes the PhysicMaterial bounciness in SetUp when hardCollider is true; Unity reads
    /// bounciness in the 0 to 1 range.
    /// </summary>
    [SerializeField]
    private float bounceFactor = 1.0f;
    [SerializeField]
    private float damagePerCollision = 5f;

    // Effects
    [SerializeField]
    private float lightningFrequency = 10f;
    [SerializeField]
    private float lineWidth = .2f;
    [SerializeField]
    private float lightningAmplitude = .2f;
    /// <summary>
    /// Segments per line; each LineRenderer gets lineResolution + 1 points, with index 0 on the
    /// left pole and index lineResolution on the right pole.
    /// </summary>
    [SerializeField]
    private int lineResolution = 5;

    /// <summary>
    /// Bounds handed to RealRandom.Next in getRandomHeight for each endpoint's local y; the
    /// Inspector limits both to -1..1.
    /// </summary>
    [SerializeField, Range(-1, 1)]
    private float YMinRange = .2f, YMaxRange = .8f;
    [SerializeField]
    private int lineCount = 2;

    /// <summary>
    /// Order matters here: the collider is cached before getPolePositions reads its size, and the
    /// poles exist before setUpLines places the line ends.
    /// </summary>
    private void Awake()
    {
        myCollider = GetComponent<BoxCollider>();
        myMeshRenderer = GetComponent<MeshRenderer>();
        myMeshRenderer.enabled = false;

        getPolePositions();

        setUpLines();
    }

    /// <summary>
    /// Writes to the collider cached in Awake. Hard mode gives a solid collider and a new bouncy
    /// PhysicMaterial on every call, while soft mode makes a trigger that bodies pass through.
    /// </summary>
    public void SetUp(Evdarel.ISkyActorView _owner, bool  _hardCollider, float _bounceFactor, float _damagePerCollision, bool bulletsCanPass)
    {
        owner = _owner;
        letBulletsPass = bulletsCanPass;
        hardCollider = _hardCollider;
        bounceFactor = _bounceFactor;
        damagePerCollision = _damagePerCollision;
        myCollider.isTrigger = !hardCollider;

        if (hardCollider)
        {
            
            myCollider.isTrigger = false;
            myCollider.material = new PhysicMaterial("EnergyBounceOff");
            myCollider.material.bounciness = bounceFactor;
        }
        else
        {
            myCollider.isTrigger = true;
        }
    }

    /// <summary>
    /// Contacts in trigger mode arrive here and contacts in hard mode arrive through
    /// OnCollisionEnter; both use collision.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        collision(collider.gameObject);
    }

    private void OnCollisionEnter(Collision collider)
    {
        collision(collider.gameObject);
    }

    /// <summary>
    /// Any touching object with an ISkyActorView takes damagePerCollision, credited to owner. When
    /// letBulletsPass is false, an IShotView on the same object is destroyed as well, so an object
    /// carrying both is damaged and destroyed.
    /// </summary>
    private void collision(GameObject collider)
    {
        var actor = collider.GetComponent<ISkyActorView>();

        if (actor != null)
        {
            actor.GotAttackedBy(owner, damagePerCollision, false);
        }

        if (!letBulletsPass)
        {
            var shot = collider.GetComponent<IShotView>();
            if (shot != null)
            {
                shot.DestroyMe();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Skips frames until setUpLines has built the lines.
        if (!linesSetUp) return;
            
        foreach (var line in myLines)
        {
            lineFrequencyVertical(line);
        }
    }

    /// <summary>
    /// Only inner points move; the first and last points stay on the poles, so each bolt stays
    /// pinned at both ends. x keeps its setUpLines value, y swings within ±lightningAmplitude and z
    /// within ±1, with each point's phase offset by RealRandom.Next(.1f, i) on every frame.
    /// </summary>
    private void lineFrequencyVertical(LineRenderer lr)
    {
        for (int i = 1; i < lr.positionCount - 1; i++)
        {
            var pos = lr.GetPosition(i);
            pos.y = Mathf.Sin(Time.time * lightningFrequency + RealRandom.Next(.1f, i)) * lightningAmplitude;
            pos.z = Mathf.Sin(Time.time * lightningFrequency + RealRandom.Next(.1f, i));

            lr.SetPosition(i, pos);
        }
    }

    private void getPolePositions()
    {
        // Half the size gives the faces relative to the local origin, ignoring the collider's
        // center: a size x of 4 puts the poles at x = -2 and x = 2.
        Vector3 polePos = myCollider.size / 2;
        planarPoleLeft = new Vector3(polePos.x * -1, 0, 0);
        planarPoleRight = new Vector3(polePos.x, 0, 0);

        leftPolePos = new List<Vector3>();
        rightPolePos = new List<Vector3>();
    }

    /// <summary>
    /// Each line is a child at the wall's origin that uses local space, so its points move and turn
    /// with the wall.
    /// </summary>
    private void setUpLines()
    {
        myLines = new List<LineRenderer>();

        for (int i = 0; i < lineCount; i++)
        {
            var go = new GameObject("EnergyWallLineRenderer");
            go.transform.SetParent(transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            var lineRenderer = go.AddComponent<LineRenderer>();
            lineRenderer.material = lineMaterial;
            lineRenderer.positionCount = lineResolution + 1;
            lineRenderer.useWorldSpace = false;
            lineRenderer.widthMultiplier = lineWidth;
            myLines.Add(lineRenderer);

            var leftPos = getRandomHeight(planarPoleLeft);
            var rightPos = getRandomHeight(planarPoleRight);

            // The points are spaced evenly. With ends (-2, .3, 0) and (2, .7, 0) and
            // lineResolution 5, delta is (.8, .08, 0), so index 1 sits at (-1.2, .38, 0).
            var delta = (rightPos - leftPos) / lineResolution;

            leftPolePos.Add(leftPos);
            rightPolePos.Add(rightPos);

            lineRenderer.SetPosition(0, leftPos);
            for (int j = 1; j < lineResolution; j++)
            {
                lineRenderer.SetPosition(j, leftPos + (delta * j));
            }
            lineRenderer.SetPosition(lineResolution, rightPos);

        }

        linesSetUp = true;
    }

    /// <summary>
    /// Vector3 is a struct, so only this copy gets the new y and the pole fields stay at zero
    /// height.
    /// </summary>
    private Vector3 getRandomHeight(Vector3 planarPos)
    {
        var height = RealRandom.Next(YMinRange, YMaxRange);
        planarPos.y = height;
        return planarPos;
    }

    /// <summary>
    /// Relies on Awake having built myLines; null or destroyed line entries are skipped.
    /// </summary>
    public void Activate()
    {
        if (myCollider != null)
        {
            myCollider.enabled = true;
        }

        foreach (var line in myLines)
        {
            if (line == null)
            {
                continue;
            }
            line.enabled = true;
        }

        if (myPFX != null)
        {
            myPFX.SetActive(true);
        }
    }

    public void Deactivate()
    {
        if (myCollider != null)
        {
            myCollider.enabled = false;
        }

        foreach (var line in myLines)
        {

            if(line == null)
            {
                continue;
            }

            line.enabled = false;
        }

        if (myPFX != null)
        {
            myPFX.SetActive(false);
        }
    }
}
