/*
 * Registers a player hit on a tutorial drone. The first collision or trigger with an object tagged
 * Shot whose owner is a PlayerView reports SHOOT_DRONES progress, or UNLOCK_PORTAL progress for
 * portal drones. The drone then spawns a GoodAction particle, removes its goal marker and is
 * destroyed ten seconds later.
 */
using System.Collections.Generic;
using Evdarel;
using UnityEngine;

public class TutorialDroneController : MonoBehaviour
{
    /// <summary>
    /// Latch so that a drone reached by both collision and trigger, or by several shots, reports
    /// only once.
    /// </summary>
    private bool alreadyShot;
    public TutorialController MyTutorialController { get; set; }
    public Transform tTagOwner;
    public bool portalDrone;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnCollisionEnter(Collision col)
    {
        if (!alreadyShot)
        {
            if (col.gameObject.tag.Equals("Shot") && col.gameObject.GetComponent<IShotView>().Owner is PlayerView)
            {
                OnShot();
            }
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        if (!alreadyShot)
        {
            if (col.gameObject.tag.Equals("Shot") && col.gameObject.GetComponent<IShotView>().Owner is PlayerView)
            {
                OnShot();
            }
        }
    }

    public void OnShot()
    {
        alreadyShot = true;
        if (!portalDrone)
        {
            MyTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.SHOOT_DRONES);
        }
        else
        {
            MyTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.UNLOCK_PORTAL);
        }
        ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.GoodAction, transform.position, null);
        MyTutorialController.TutorialGoals.Remove(tTagOwner);
        Destroy(gameObject, 10f);
    }
}
