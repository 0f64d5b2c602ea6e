/*
 * Gives a UI element press feedback. While the pointer is held, Update eases the element from its
 * rest pose toward a smaller scale or a position offset over a fixed time, and releasing the
 * pointer snaps it back. A click plays the configured UI sound. The rest scale is captured once in
 * Awake and the rest position at the start of each press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evdarel.Audio;

public class MenuButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public enum ButtonFeedbackEnum
    {
        SCALE, TRANSLATE_LEFT, TRANSLATE_RIGHT, TRANSLATE_UP, TRANSLATE_DOWN
    }
    
    /// <summary>
    /// Chooses which of the five animations Update runs while the pointer is held.
    /// </summary>
    public ButtonFeedbackEnum ButtonFeedbackStyle;
    
    /// <summary>
    /// Seconds the pointer has been held in the current press; cleared by reset.
    /// </summary>
    private float currentDuration = 0;
    private bool pointerDown;
    /// <summary>
    /// Scale factor reached at full progress in the SCALE style.
    /// </summary>
    private float pointerDownSize = 0.9f;
    /// <summary>
    /// Anchored-position distance reached at full progress by the translate styles.
    /// </summary>
    private float localPositionOffset = 40;
    private float transitionDuration = 0.25F;
    /// <summary>
    /// Maps linear progress 0–1 to the value fed to the Lerps; a curve leaving 0–1 pushes the pose
    /// past its end points.
    /// </summary>
    public AnimationCurve Easing;
    /// <summary>
    /// l is the linear progress and e the eased value, both recomputed on each held frame.
    /// </summary>
    private float l,e;
    private Vector3 originalScale;
    private Vector2 originalPosition;

    private RectTransform myRect;
    private bool positionSet;
    public AudioManager.UISFXSoundType ButtonPressSound;
    /// <summary>
    /// Keeps OnPointerClick to one sound until OnPointerUp or OnDisable clears it.
    /// </summary>
    private bool wasDown;

    
    private void Awake()
    {
        myRect = GetComponent<RectTransform>();
        originalScale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pointerDown = false;
        wasDown = false;
        // Returns the element to its rest scale and position as soon as the pointer is released.
        reset();
    }

    private void OnDisable()
    {
        pointerDown = false;
        wasDown = false;
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (!wasDown)
        {
            wasDown = true;
            AudioManager.Instance.PlayUISound(ButtonPressSound);
        }
    }

    private void Update()
    {
        if (pointerDown)
        {
            // Captured on the first held frame, so a move of the element between presses becomes
            // its new rest position.
            if (!positionSet)
            {
                originalPosition = myRect.anchoredPosition;
                positionSet = true;
            }

            currentDuration += Time.deltaTime;
            // InverseLerp clamps to 0–1, so the pose holds at its end once the pointer has been
            // down 0.25 s. Example: after 0.1 s, l is 0.4.
            l = Mathf.InverseLerp(0f, transitionDuration, currentDuration);
            e = Easing.Evaluate(l);

            switch ( ButtonFeedbackStyle)
            {
                case ButtonFeedbackEnum.SCALE:
                    scale(e);
                    break;

                case ButtonFeedbackEnum.TRANSLATE_LEFT:
                    translateLeft(e);
                    break;

                case ButtonFeedbackEnum.TRANSLATE_RIGHT:
                    translateRight(e);
                    break;

                case ButtonFeedbackEnum.TRANSLATE_UP:
                    translateUp(e);
                    break;

                case ButtonFeedbackEnum.TRANSLATE_DOWN:
                    translateDown(e);
                    break;
            }



        }    
    }

    private void scale(float l)
    {
        // Example: originalScale 1 and an eased value of 0.5 give a scale of 0.95.
        transform.localScale = Vector3.Lerp(originalScale, originalScale * pointerDownSize, l);
    }

    private void translateLeft(float l)
    {
        myRect.anchoredPosition = Vector2.Lerp(originalPosition, originalPosition - new Vector2(localPositionOffset, 0), l);
    }

    private void translateRight(float l)
    {
        myRect.anchoredPosition = Vector2.Lerp(originalPosition, originalPosition + new Vector2(localPositionOffset, 0), l); 
    }

    private void translateUp(float l)
    {
        myRect.anchoredPosition = Vector2.Lerp(originalPosition, originalPosition + new Vector2(0, localPositionOffset), l); 
    }

    private void translateDown(float l)
    {
        myRect.anchoredPosition = Vector2.Lerp(originalPosition, originalPosition + new Vector2(0, -localPositionOffset), l); 
    }

    /// <summary>
    /// Clearing positionSet makes the next press capture the rest position again.
    /// </summary>
    private void reset()
    {
        currentDuration = 0;
        l = 0; 
        transform.localScale = originalScale;
        myRect.anchoredPosition = originalPosition;
        positionSet = false;
    }


}
