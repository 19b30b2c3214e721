/*
 * Cycles an Image through a list of sprites, moving on every switchTime seconds and wrapping back
 * to the first sprite. It uses unscaled time, so Time.timeScale changes do not affect the cycle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwitcher : MonoBehaviour 
{
	[SerializeField] List<Sprite> sprites;
	public float switchTime;
	float timer;
	int index = 0;
	Image image;
	void Start()
	{
		image = GetComponent<Image>();
		image.sprite = sprites[0];
		timer = switchTime;
	}
	void Update()
	{
		timer -= Time.unscaledDeltaTime;
		if (timer < 0)
		{
			index++;
			if (index >= sprites.Count) index = 0;
			image.sprite = sprites[index];
			timer = switchTime;
		}
	}
}
