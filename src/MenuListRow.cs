/*
 * Shows one DataCollection as a row in a menu list. Init sets the title, icon, save time and size
 * warning from the collection's source and type. Rows are chained into a doubly linked list
 * through previous and next. SelectNeighbour_And_UpdateTheirNeighbours uses those links to take a
 * row out of the chain and move the selection to a neighbour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuListRow : MonoBehaviour
{
	[SerializeField] private bool isSubRow;

	[Space] public Toggle selfToggle;

	// UI references
	[SerializeField] private Image icon;
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI timeText;
	[SerializeField] private GameObject warning;

	[Space] public DataCollection collection;

	[Space] public MenuListRow previous;
	public MenuListRow next;

	[Space]
	[SerializeField] private Sprite defaultIcon;
	[SerializeField] private Sprite customIcon;
	[SerializeField] private Sprite workshopIcon;

	/// <summary>
	/// Joins previous and next to each other, then turns on previous's toggle, or next's if this
	/// row was first. A row with no neighbours selects nothing. This row keeps its own links.
	/// </summary>
	public void SelectNeighbour_And_UpdateTheirNeighbours()
	{
		if (previous != null)
		{
			previous.next = next;
		}
		if (next != null)
		{
			next.previous = previous;
		}

		if (previous != null)
		{
			previous.selfToggle.isOn = true;
		}
		else if (next != null)
		{
			next.selfToggle.isOn = true;
		}
	}

	private void OnDestroy()
	{
		// removing all listeners removes the unused reference to the destroyed row from the onValueChanged listeners.
		selfToggle.onValueChanged.RemoveAllListeners();
	}

	public void Init(DataCollection collection)
	{
		this.collection = collection;
		// Localized
		switch (collection.dataSource)
		{
			case DataSource.Premade:
				TextLocalizer localizer = title.gameObject.AddComponent(typeof(TextLocalizer)) as TextLocalizer;
				localizer.SetKey(collection.filename);
				icon.sprite = defaultIcon;
				icon.color = Color.yellow;
				break;
			case DataSource.Custom:
				title.text = collection.filename;
				icon.sprite = customIcon;
				break;
			case DataSource.Workshop:
				title.text = collection.filename;
				icon.sprite = workshopIcon;
				break;
		}
		if (collection.dataType == DataType.Save) {
			// Month/day/year with a 24-hour clock, e.g. 03/07/2024 14:05.
			timeText.text = collection.lastEdited.ToString("MM/dd/yyyy HH:mm");
		}
		if (!isSubRow) {
			// For maps and scenarios the warning is hidden only when the area is at most 500000.
			// For example, 700x700 = 490000 hides it, while 800x800 = 640000 keeps it. Sub-rows
			// never change it.
			if (collection.dataType == DataType.Map && collection.mapTexture.width * collection.mapTexture.height <= 500000) {
				warning.SetActive(false);
				title.margin = new Vector4(20, 3, 3, 3);
			}
			if (collection.dataType == DataType.Scenario && collection.gameData.width * collection.gameData.height <= 500000) {
				warning.SetActive(false);
				title.margin = new Vector4(20, 3, 3, 3);
			}
		}
	}
}
