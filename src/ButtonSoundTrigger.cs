/*
 * Plays the large or small UI click as soon as a pointer presses this object, depending on
 * bigSound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundTrigger : MonoBehaviour, IPointerDownHandler
{
    public bool bigSound = true;
    void PlayClick()
    {
        if (bigSound)
        {
            UISounds.Instance.PlayButtonClick();
        }
        else
        {
            UISounds.Instance.PlaySmallButtonClick();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        PlayClick();
    }
}
