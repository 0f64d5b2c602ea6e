/*
 * When an object tagged Player enters the fish's trigger, it reports CATCH_FISH progress and,
 * while that mission is current, removes the fish's goal marker.
 */
using UnityEngine; 

public class TutorialFishController : MonoBehaviour
{
    public TutorialController myTutorialController;
    public Transform tTagOwner;
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            myTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.CATCH_FISH);
            if (myTutorialController.TutorialState == TutorialController.TutorialStateEnum.CATCH_FISH)
            {
                myTutorialController.TutorialGoals.Remove(tTagOwner);
            }
        }
    }
}
