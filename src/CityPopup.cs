/*
 * A screen-space popup follows one selected city on the map and lets the player edit it: rename,
 * delete, make capital, set or clear its rightful owner, adjust revolt progress, or spawn a revolt
 * or puppet nation. Activate binds the popup to a city, hooks its destruction event and chooses
 * which button rows show. Update then keeps the panel anchored under the city's tile each frame
 * and refreshes which buttons can be pressed. A click outside the UI closes it only after a short
 * grace period and only while the pointer is off the panel. Every button handler acts on the city
 * that Activate last set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CityPopup : MySingleton<CityPopup>, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private TextMeshProUGUI cityName;

	[SerializeField]
	private Button renameButton;

	[Header("Main Buttons")]
	[SerializeField]
	private Button deleteButton;

	[SerializeField]
	private Button makeCapitalButton;

	[SerializeField]
	private Button coreButton;

	[SerializeField]
	private Button revertButton;

	[Header("Rightful Owner")]
	[SerializeField]
	private Button selectRightfulOwner;

	[SerializeField]
	private GameObject noOneLabel;

	[SerializeField]
	private NationLink nationLink;

	[SerializeField]
	private TextMeshProUGUI revoltProgress;

	[SerializeField]
	private Button revoltProgressPlus;

	[SerializeField]
	private Button revoltProgressMinus;

	[SerializeField]
	private Button revoltButton;

	[SerializeField]
	private Button puppetButton;

	/// <summary>
	/// Set only by Activate and not cleared on close, so it keeps pointing at the last city shown.
	/// </summary>
	private City cityToFollow;

	/// <summary>
	/// Counts down in unscaled seconds, so it also runs while game time is paused; a non-UI click
	/// within 0.1 s of Activate does not close the popup.
	/// </summary>
	private float closeTimer = 0.1f;

	/// <summary>
	/// Armed by Activate and disarmed when a click closes the popup.
	/// </summary>
	private bool canClose;

	/// <summary>
	/// Kept up to date by the pointer enter and exit handlers; while true, outside clicks never
	/// close the popup.
	/// </summary>
	private bool mouseIsOver;

	private void Start()
	{
		// Starts hidden; it only appears once Activate runs.
		ClosePopup();
		renameButton.onClick.AddListener(RenameCity);
		deleteButton.onClick.AddListener(DeleteCity);
		makeCapitalButton.onClick.AddListener(TurnIntoCapital);
		coreButton.onClick.AddListener(MakeCore);
		revertButton.onClick.AddListener(RevertCore);
		selectRightfulOwner.onClick.AddListener(SelectRightfulOwner);
		revoltProgressPlus.onClick.AddListener(IncreaseRevolt);
		revoltProgressMinus.onClick.AddListener(DecreaseRevolt);
		revoltButton.onClick.AddListener(SpawnRevolt);
		puppetButton.onClick.AddListener(SpawnPuppet);
	}

	private void SelectRightfulOwner()
	{
		MySingleton<ModalNationSelect>.Instance.Show(LocalizationSystem.Localize("nv_select_rightful_owner"), cityToFollow.owner, delegate(Nation nation)
		{
			// A chosen nation without a capital gets this city as its capital and position, so it
			// has a map anchor; a null choice clears the rightful owner.
			if (nation != null && nation.capital == null)
			{
				nation.capital = cityToFollow.tile;
				nation.pos = cityToFollow.tile.position;
				nation.SetOriginalPos(cityToFollow.tile.position);
			}
			cityToFollow.SetRightfulOwner(nation);
			if (nation != null && nation.destroyed)
			{
				Session.Instance.SetSelectedNation(nation);
			}
			// Refreshes the owner link or the "no one" label to match the new choice.
			CheckRightfulOwner();
		});
	}

	private void DecreaseRevolt()
	{
		// Moves in steps of 20 with no clamping here.
		cityToFollow.RevoltProgress -= 20f;
	}

	private void IncreaseRevolt()
	{
		cityToFollow.RevoltProgress += 20f;
	}

	private void OnEnable()
	{
		// Subscribed only while enabled, so a hidden popup ignores map clicks.
		Inputs.onNonUIClick += OnMouseClick;
	}

	private void OnDisable()
	{
		Inputs.onNonUIClick -= OnMouseClick;
	}

	private void OnMouseClick()
	{
		if (canClose && closeTimer < 0f && !mouseIsOver)
		{
			canClose = false;
			ClosePopup();
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		mouseIsOver = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		mouseIsOver = false;
	}

	private void Update()
	{
		if (cityToFollow != null)
		{
			// Places the panel one cell below the tile, converted to screen coordinates; Activate
			// uses the same formula for the first frame.
			base.transform.position = Camera.main.WorldToScreenPoint(Map.grid.GetWorldPosition(cityToFollow.tile) + Vector3.up * (0f - Map.grid.cellSize));
			revoltProgress.text = $"{Mathf.RoundToInt(cityToFollow.RevoltProgress)}%";
			makeCapitalButton.interactable = cityToFollow.owner != null;
			// Example: owner A and rightful owner B enables core, revolt and puppet but disables
			// revert; once B equals A, only revert is enabled.
			coreButton.interactable = cityToFollow.owner != null && cityToFollow.rightfulOwner != cityToFollow.owner;
			revertButton.interactable = cityToFollow.owner != null && cityToFollow.rightfulOwner == cityToFollow.owner;
			revoltButton.interactable = coreButton.interactable;
			puppetButton.interactable = coreButton.interactable;
		}
		closeTimer -= Time.unscaledDeltaTime;
	}

	private void RenameCity()
	{
		MySingleton<ModalInputPanel>.Instance.ShowLoc("ac_rename_city", "", cityToFollow.name, 0, delegate(string value)
		{
			cityToFollow.name = value;
			// An empty name shows a localized placeholder instead of blank text.
			cityName.text = ((value.Length > 0) ? value : LocalizationSystem.Localize("nv_no_name"));
		});
	}

	public void DeleteCity()
	{
		cityToFollow.DestroyCity();
		ClosePopup();
	}

	public void SpawnRevolt()
	{
		// Spawning counts as a player action: it clears the ironMan flag and bumps the Steam stat
		// when that manager exists.
		IncrementActionAchievement();
		// The sound plays only when a revolt nation is actually returned.
		if (MySingleton<Events>.Instance.CreateRevoltNation(cityToFollow) != null)
		{
			MySingleton<GameSounds>.Instance.PlayPeaceSound();
		}
		ClosePopup();
	}

	public void SpawnPuppet()
	{
		IncrementActionAchievement();
		MySingleton<Events>.Instance.CreateRevoltNation(cityToFollow, makePuppet: true);
		ClosePopup();
	}

	public void MakeCore()
	{
		cityToFollow.SetRightfulOwner(cityToFollow.owner);
		// Updates the owner display directly, the same way CheckRightfulOwner does for a non-null
		// owner.
		nationLink.gameObject.SetActive(value: true);
		nationLink.SetNation(cityToFollow.rightfulOwner);
		noOneLabel.SetActive(value: false);
	}

	public void RevertCore()
	{
		cityToFollow.SetRightfulOwner(null);
		nationLink.gameObject.SetActive(value: false);
		noOneLabel.SetActive(value: true);
	}

	public void TurnIntoCapital()
	{
		// Relies on the city having an owner; Update disables this button when it has none.
		cityToFollow.owner.capital = cityToFollow.tile;
		cityToFollow.owner.pos = cityToFollow.tile.position;
		cityToFollow.owner.SetOriginalPos(cityToFollow.tile.position);
		ClosePopup();
	}

	private void IncrementActionAchievement()
	{
		MySingleton<Events>.Instance.achievementData.ironMan = false;
		MySingletonPersistent<SteamStatsManager>.Instance?.IncrementActionsDuringPlayTime();
	}

	public void Activate(City city)
	{
		if (cityToFollow != null)
		{
			// Unhooks the previous city so its later destruction cannot close the popup while it
			// shows another city.
			cityToFollow.onCityDestroyed -= CityDestroyed;
		}
		cityToFollow = city;
		cityToFollow.onCityDestroyed += CityDestroyed;
		base.transform.position = Camera.main.WorldToScreenPoint(Map.grid.GetWorldPosition(cityToFollow.tile) + Vector3.up * (0f - Map.grid.cellSize));
		cityName.text = ((cityToFollow.name.Length > 0) ? cityToFollow.name : LocalizationSystem.Localize("nv_no_name"));
		// On the capital tile the rows of main actions are hidden, leaving rename and the
		// rightful-owner controls.
		bool active = !cityToFollow.tile.isTheCapital();
		deleteButton.transform.parent.gameObject.SetActive(active);
		makeCapitalButton.transform.parent.gameObject.SetActive(active);
		coreButton.transform.parent.gameObject.SetActive(active);
		revertButton.transform.parent.gameObject.SetActive(active);
		revoltButton.transform.parent.gameObject.SetActive(active);
		puppetButton.transform.parent.gameObject.SetActive(active);
		CheckRightfulOwner();
		base.gameObject.SetActive(value: true);
		// Restarts the grace period so the next outside click cannot close the popup right away.
		closeTimer = 0.1f;
		canClose = true;
	}

	private void CheckRightfulOwner()
	{
		if (cityToFollow.rightfulOwner != null)
		{
			nationLink.gameObject.SetActive(value: true);
			nationLink.SetNation(cityToFollow.rightfulOwner);
			noOneLabel.SetActive(value: false);
		}
		else
		{
			nationLink.gameObject.SetActive(value: false);
			noOneLabel.SetActive(value: true);
		}
	}

	private void CityDestroyed()
	{
		ClosePopup();
	}

	public void ClosePopup()
	{
		base.gameObject.SetActive(value: false);
	}
}
