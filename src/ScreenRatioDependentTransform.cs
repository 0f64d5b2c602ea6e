/*
 * Picks between two sets of scale and anchored position when enabled, depending on the screen
 * aspect ratio.
 */
using UnityEngine;

public class ScreenRatioDependentTransform : MonoBehaviour
{
    public float ScreenRatioThreshold = 2.0f;

    public Vector3 defaultLocalScale;
    public Vector3 defaultLocalPos;
    public Vector3 adjustedLocalScale;
    public Vector3 adjustedLocalPos;

    RectTransform myRect;


    void Awake()
    {
        // A RectTransform is required here, because both apply methods write anchoredPosition3D.
        myRect = GetComponent<RectTransform>();
    }
    void OnEnable()
    {
        // For example, 2340x1080 gives 2.17, which uses the adjusted values, while 1920x1080 gives
        // 1.78, which uses the defaults. The check runs on each enable, not when the screen is
        // resized.
        float ratio = Screen.width / (float)Screen.height;

        if (ratio >= ScreenRatioThreshold)
            applyAdjusted();
        else
            applyDefault();
    }

    void applyAdjusted()
    {
        transform.localScale = adjustedLocalScale;
        myRect.anchoredPosition3D = adjustedLocalPos;
    }
    void applyDefault()
    {
        transform.localScale = defaultLocalScale;
        myRect.anchoredPosition3D = defaultLocalPos;
    }
}
