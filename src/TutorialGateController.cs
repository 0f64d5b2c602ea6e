using UnityEngine;

/// <summary>
/// Holds a link to the archway collision controller so the tutorial can attach itself to it.
/// </summary>
public class TutorialGateController : MonoBehaviour
{
    public ArchwayCollisionController archwayCollisionController;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
