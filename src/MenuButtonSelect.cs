/*
 * Plays the configured UI sound whenever the EventSystem selects this object.
 */
using Evdarel.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonSelect : MonoBehaviour, ISelectHandler
{
    public AudioManager.UISFXSoundType ButtonPressSound;

    public void OnSelect(BaseEventData pointerEventData)
    {
        AudioManager.Instance.PlayUISound(ButtonPressSound);
    }
}
