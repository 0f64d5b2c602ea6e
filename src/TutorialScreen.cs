using Evdarel;
using Evdarel.Items;
using NodeCanvas.Framework;
using Rewired;
using UnityEngine;


/// <summary>
/// UI holder for the tip panel and crosshair, reached by the tutorial through Instance.
/// </summary>
public class TutorialScreen : MonoBehaviour
{
    public static TutorialScreen Instance;

    public TutorialTipsPanel TipsPanel;
    public GameObject crosshair;
    public void Awake()
    {
        // The first instance to wake keeps Instance; later ones do not replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
