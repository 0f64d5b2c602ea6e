/*
 * When an object tagged Player enters the trigger, it removes its parent transform from the
 * tutorial controller's goal list and reports collect-trash progress. SetTutorialController must
 * be called before any trigger fires.
 */
using UnityEngine;

using Evdarel;
using Evdarel.Items;
using CydaNix.Util;
using System.Collections.Generic;

public class TutorialCollectable : MonoBehaviour
{
    private TutorialController myTutorialController;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.tag == "Player")
        {
            myTutorialController.TutorialGoals.Remove(this.transform.parent);
            myTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.COLLECT_TRASH);
        }
    }

    public void SetTutorialController(TutorialController tc)
    {
        myTutorialController = tc;
    }
}
