/*
 * Shrinks the attached object to a fixed 0.9 scale while a pointer is held on it, then restores
 * the scale captured in Awake when the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonClickVisualizer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Vector3 originalScale;

    private void Awake()
    {
        originalScale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        transform.localScale = originalScale;
    }
}
