/*
 * Buttons step through a fixed list of speeds. Each step writes the chosen speed to
 * Session.gameSpeed and Time.timeScale and shows it with one decimal place. Listeners are added on
 * enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeedAdjust : MonoBehaviour
{
	[SerializeField] Button slower;
	[SerializeField] Button faster;
	[SerializeField] TextMeshProUGUI speedText;
	float[] speedOptions = {0.5f, 1f, 1.5f, 2f, 3f, 5f};
	/// <summary>
	/// Index 1 is the 1x entry, which matches Session's default gameSpeed.
	/// </summary>
	int optionIndex = 1;
	void OnEnable()
	{
		slower.onClick.AddListener(() => { optionIndex--; SetNewGameSpeed(); });
		faster.onClick.AddListener(() => { optionIndex++; SetNewGameSpeed(); });
	}
	void Start()
	{
		// Rounded to one decimal, so 1.5 shows as "1.5x".
		speedText.text = (Mathf.Round(Session.Instance.gameSpeed * 10) / 10).ToString() + "x";
	}
	void OnDisable()
	{
		slower.onClick.RemoveAllListeners();
		faster.onClick.RemoveAllListeners();
	}
	void SetNewGameSpeed()
	{
		Session.Instance.gameSpeed = speedOptions[optionIndex];
		speedText.text = (Mathf.Round(Session.Instance.gameSpeed * 10) / 10).ToString() + "x";
		Time.timeScale = Session.Instance.gameSpeed;

		// Each button is disabled at its end of the list, e.g. slower at 0.5x and faster at 5x.
		slower.interactable = optionIndex > 0;
		faster.interactable = optionIndex < speedOptions.Length - 1;
	}
}
