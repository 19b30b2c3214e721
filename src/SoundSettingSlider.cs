/*
 * When the pointer is released, plays either a UI click or a war sound, depending on playUISound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SoundSettingSlider : MonoBehaviour, IPointerUpHandler
{
	public bool playUISound;
	public void OnPointerUp(PointerEventData eventData)
	{
		if (playUISound)
		{
			MySingleton<UISounds>.Instance.PlayButtonClick();
		}
		else
		{
			MySingleton<GameSounds>.Instance.PlayWarSound();
		}
	}
}
