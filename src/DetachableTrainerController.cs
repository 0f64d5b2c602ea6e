using UnityEngine;

public class DetachableTrainerController : MonoBehaviour
{

    public TutorialController MyTutorialController { get; set; }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnDetach()
    {
        // Reports the harpoon-shields tutorial step; MyTutorialController must be assigned before
        // a detach happens.
        MyTutorialController.UpdateMissionProgress(TutorialController.TutorialStateEnum.HARPOON_SHIELDS);
    }
}
