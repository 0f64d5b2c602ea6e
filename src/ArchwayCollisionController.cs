using System.Collections.Generic;
using UnityEngine;

public class ArchwayCollisionController : MonoBehaviour
{
    public GameObject gate;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Leaving the trigger means the arch was passed. The gate leaves the goal list before it is
    /// destroyed.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        MyTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.FLY_BELOW_ARCHES);
        MyTutorialController.TutorialGoals.Remove(gate.transform);
        Destroy(gate);
    }

    public TutorialController MyTutorialController { get; set; }
}
