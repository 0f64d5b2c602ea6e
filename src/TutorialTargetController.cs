/*
 * On the first player-owned Shot that hits it by collision or trigger, a tutorial target reports
 * SHOOT_TARGETS progress, spawns a GoodAction particle and removes itself from the goal list. The
 * target object itself stays in the scene.
 */
using UnityEngine;
using Evdarel;

public class TutorialTargetController : MonoBehaviour
{
    private bool alreadyShot;
    public TutorialController MyTutorialController { get; set; }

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
        MyTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.SHOOT_TARGETS);
        ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.GoodAction, transform.position, null);
        MyTutorialController.TutorialGoals.Remove(transform);
    }

    /// <summary>
    /// Called when the target mission starts. A hit outside that mission is not counted by the
    /// controller but still sets the latch, so this clears it.
    /// </summary>
    public void resetTarget()
    {
        alreadyShot = false;
    }
}
