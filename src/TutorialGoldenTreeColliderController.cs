/*
 * The first Player contact while the tree is gold turns it back to normal, counts
 * FLY_THROUGH_TREES progress and removes the tree from the goal list.
 */
using UnityEngine;

public class TutorialGoldenTreeColliderController : MonoBehaviour
{
    public TutorialGoldenTreeController myTree;
    public TutorialController tutorialController;

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (myTree.isGold)
            {
                myTree.setToNormal();
                tutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.FLY_THROUGH_TREES);
                tutorialController.TutorialGoals.Remove(myTree.transform);
            }
        }
    }
}
