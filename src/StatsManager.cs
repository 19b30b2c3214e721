/*
 * Builds a ranked bar list of nations, alliances or revolting cities for a stats panel, chosen
 * from a dropdown. RemapGraph sorts the chosen collection once into a cached list. It then either
 * rebuilds the rows under rowContainer or rewrites the existing rows in place, and each
 * Set*RowData call scales a row's bar against the first, highest-ranked entry. Nation graphs use
 * the flag row prefab while alliance and revolt graphs use the plain one, and flagGraphInUse
 * records which kind is built so a switch between them rebuilds. UpdateLoop, called from outside,
 * refreshes the open panel every half second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class StatsManager : MySingleton<StatsManager>
{
    [SerializeField] Transform rowContainer;
    [SerializeField] GameObject rowPrefab;
    [SerializeField] GameObject rowPrefabWithFlag;

    [Header("Buttons")]
    [SerializeField] TMP_Dropdown dropdown;
    GraphType activeGraph;
    /// <summary>
    /// The dropdown's selected index is cast straight to this enum, so its order must match the
    /// order of labels added in SetupDropdown.
    /// </summary>
    private enum GraphType { Area, MaxArea, Age, Gold, Income, Alliance, CityRevolts }

    [SerializeField] private Texture2D noFlagTexture;
    /// <summary>
    /// True while the rows under rowContainer came from rowPrefabWithFlag (nation graphs), false
    /// while they came from rowPrefab.
    /// </summary>
    private bool flagGraphInUse;
    /// <summary>
    /// Seconds of unscaled time left before UpdateLoop triggers the next RemapGraph; reset to 0.5
    /// after each completed remap.
    /// </summary>
    private float updateTimer;

    private List<Nation> rankedNations;
    private List<Alliance> rankedAlliances;
    private List<City> rankedCities;

    void Start()
    {
        // The panel starts hidden, and RemapGraph does nothing while it stays inactive.
        gameObject.SetActive(false);
        SetupDropdown();
    }

    void SetupDropdown()
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(new List<string>() { 
            LocalizationSystem.Localize("bb_area"), 
            LocalizationSystem.Localize("bb_max_area"), 
            LocalizationSystem.Localize("bb_age"), 
            LocalizationSystem.Localize("bb_gold"),
            LocalizationSystem.Localize("bb_income"),
            LocalizationSystem.Localize("bb_alliances"),
            LocalizationSystem.Localize("bb_city_revolts")
        });
        // Set before the listener is added, so it does not trigger a remap; option 0 is Area, the
        // default activeGraph.
        dropdown.value = 0;

        dropdown.onValueChanged.AddListener((int value) =>
        {
            activeGraph = (GraphType)value;
            RemapGraph();
        });
    }

    public void UpdateLoop()
    {
        //Wait for update time campsed and remap graph. Improves performance
        updateTimer -= Time.unscaledDeltaTime;
        // Unscaled time keeps the refresh going while timeScale is 0. If RemapGraph returns early
        // because the panel is hidden, the timer is not reset, so every later call retries until
        // the panel is shown.
        if (updateTimer < 0)
        {
            RemapGraph();
        }
    }

    public void RemapGraph()
    {
        if (!gameObject.activeInHierarchy) return;

        //Cache ranked results to prevent sorting graphbars individually
        switch (activeGraph)
        {
            case GraphType.Area:
                rankedNations = Events.activeNations.OrderByDescending(o => o.area).ToList();
                break;
            case GraphType.MaxArea:
                // Drawn from allNations rather than activeNations; GetRange(1, Count - 1) leaves
                // out the entry at index 0.
                rankedNations = Events.allNations.GetRange(1, Events.allNations.Count - 1).OrderByDescending(o => o.maxArea).ToList();
                break;
            case GraphType.Age:
                rankedNations = Events.activeNations.OrderByDescending(o => o.GetAge()).ToList();
                break;
            case GraphType.Gold:
                rankedNations = Events.activeNations.OrderByDescending(o => o.storedBns).ToList();
                break;
            case GraphType.Alliance:
                rankedAlliances = Events.alliances.OrderByDescending(a => a.GetArea()).ToList();
                break;
            case GraphType.Income:
                // OrderByDescending evaluates the key once per nation, so income is queried once
                // for each during sorting.
                rankedNations = Events.activeNations.OrderByDescending(o => MySingleton<EconomyManager>.Instance.GetNationIncome(o)).ToList();
                break;
            case GraphType.CityRevolts:
                // Only cities with positive revoltProgress appear; with none, the list is empty
                // and every row is removed.
                rankedCities = Events.allCities.Where(c => c.revoltProgress > 0).OrderByDescending(c => c.revoltProgress).ToList();
                break;
        }

        //Refreshes entire menu if count differs
        if (activeGraph == GraphType.Alliance)
        {
            // Rebuilds when the count changes or the current rows are flag rows; otherwise the
            // existing rows are refilled in ranked order.
            if (rowContainer.childCount != rankedAlliances.Count || flagGraphInUse)
            {
                CreateNewAllianceRows();
            }
            else
            {
                UpdateAllianceRows();
            }
        }
        else if (activeGraph == GraphType.CityRevolts)
        {
            if (rowContainer.childCount != rankedCities.Count || flagGraphInUse)
            {
                CreateNewCityRows();
            }
            else
            {
                UpdateCityRows();
            }
        }
        else
        {
            // The flag test is inverted here because nation graphs need flag rows. For example,
            // switching from Alliance to Area with five alliances and five nations still rebuilds.
            if (rowContainer.childCount != rankedNations.Count || !flagGraphInUse)
            {
                CreateNewNationRows();

            }
            else
            {
                UpdateNationRows();
            }

        }

        updateTimer = 0.5f;
    }

    private void UpdateCityRows()
    {
        int index = 0;
        foreach (Transform it in rowContainer)
        {
            GameObject go = it.gameObject;

            // Relies on the child count equalling rankedCities.Count, which RemapGraph checked
            // before choosing this path.
            City city = rankedCities[index];
            SetCityRowData(city, go);
            index++;
        }
    }

    private void CreateNewCityRows()
    {
        //Create new rows
        foreach (Transform it in rowContainer)
        {
            // Destroy takes effect at the end of the frame, so the old children are still under
            // rowContainer while the new ones are added.
            Destroy(it.gameObject);
        }
        foreach (City city in rankedCities)
        {
            GameObject go = Instantiate(rowPrefab, rowContainer);
            City newCity = city;
            SetCityRowData(newCity, go);
        }
        flagGraphInUse = false;
    }

    private void SetCityRowData(City city, GameObject go)
    {
        // Clearing first matters for reused rows, which would otherwise also fire the handler of
        // the city they showed before.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() => ClickCity(city));

        go.GetComponent<Image>().color = city.owner != null ? city.owner.color : Color.white;
        // Bar length is relative to the top-ranked city. With progress 40 against a leader at 80,
        // the fill is 0.5.
        go.GetComponent<Image>().fillAmount = ((float)city.revoltProgress) / rankedCities[0].revoltProgress;
        // Unnamed cities fall back to the owner's name or a generic label, and progress is rounded
        // to a whole percent.
        go.GetComponentInChildren<TextMeshProUGUI>().text = $"{(string.IsNullOrEmpty(city.name) ? city.owner != null ? "City in " + city.owner.name : "Unoccupied city" : city.name)} ({Mathf.Round(city.revoltProgress)}%)";
    }

    private void ClickCity(City city)
    {
        MySingleton<Inputs>.Instance.FocusPoint(city.tile.position);
        MySingleton<CityPopup>.Instance.Activate(city);
    }


    private void ClickAlliance(Alliance a)
    {
        // The alliance is shown through its first member, with ids[0] used as an index into
        // allNations.
        Nation n = Events.allNations[a.ids[0]];
        ClickNation(n);
    }

    private void ClickNation(Nation n)
    {
        MySingleton<Inputs>.Instance.FocusNationCamera(n);
        Session.Instance.SetSelectedNation(n);
    }

    private void CreateNewNationRows()
    {
        //Create new rows
        foreach (Transform it in rowContainer)
        {
            Destroy(it.gameObject);
        }
        foreach (Nation nation in rankedNations)
        {
            GameObject go = Instantiate(rowPrefabWithFlag, rowContainer);
            Nation newNation = nation;
            SetNationRowData(newNation, go);
        }
        flagGraphInUse = true;
    }

    private void UpdateNationRows()
    {
        int index = 0;
        foreach (Transform it in rowContainer)
        {
            GameObject go = it.gameObject;

            Nation nation = rankedNations[index];
            SetNationRowData(nation, go);
            index++;
        }
    }

    private void SetNationRowData(Nation nation, GameObject go)
    {
        Texture2D flag = nation.flag;
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() => ClickNation(nation));

        go.GetComponentInChildren<FlagImage>().UpdateFlag(flag);

        // Child 1 is the bar. Destroyed nations get a black bar, and the bar's child 0 is shown
        // only for them.
        go.transform.GetChild(1).GetComponent<Image>().color = nation.destroyed ? Color.black : nation.color;
        go.transform.GetChild(1).GetChild(0).gameObject.SetActive(nation.destroyed);

        // The left text margin grows from 1 to 9 for destroyed nations, and the text turns white
        // against the black bar.
        go.GetComponentInChildren<TextMeshProUGUI>().margin = nation.destroyed ? new Vector4(9, 0, 1, 0) : new Vector4(1, 0);
        go.GetComponentInChildren<TextMeshProUGUI>().color = nation.destroyed  ? Color.white : nation.GetTextColor();

        switch (activeGraph)
        {
            case GraphType.Area:
                // Fill is the ratio to the leader: area 50 against a leader with 200 fills 0.25.
                go.transform.GetChild(1).GetComponent<Image>().fillAmount = ((float)nation.area) / rankedNations[0].area;
                go.GetComponentInChildren<TextMeshProUGUI>().text = $"{nation.name} ({nation.area})";
                break;
            case GraphType.MaxArea:
                go.transform.GetChild(1).GetComponent<Image>().fillAmount = ((float)nation.maxArea) / rankedNations[0].maxArea;
                go.GetComponentInChildren<TextMeshProUGUI>().text = $"{nation.name} ({nation.maxArea})";
                break;
            case GraphType.Age:
                go.transform.GetChild(1).GetComponent<Image>().fillAmount = ((float)nation.GetAge()) / rankedNations[0].GetAge();
                go.GetComponentInChildren<TextMeshProUGUI>().text = $"{nation.name} ({TimeFunctions.GetNationAge(nation)})";
                break;
            case GraphType.Gold:
                go.transform.GetChild(1).GetComponent<Image>().fillAmount = ((float)nation.storedBns) / rankedNations[0].storedBns;
                go.GetComponentInChildren<TextMeshProUGUI>().text = $"{nation.name} ({nation.storedBns})";
                break;
            case GraphType.Income: // new income graph
                // Uses EconomyManager's scaled value instead of a ratio to the leader, clamped at
                // 0 so a negative result leaves the bar empty.
                go.transform.GetChild(1).GetComponent<Image>().fillAmount = Mathf.Max(0, MySingleton<EconomyManager>.Instance.GetNationIncomeScaled(nation));
                // The label shows raw income with one decimal place.
                go.GetComponentInChildren<TextMeshProUGUI>().text = $"{nation.name} ({MySingleton<EconomyManager>.Instance.GetNationIncome(nation).ToString("F1")})"; ;
                break;
        }
    }

    private void CreateNewAllianceRows()
    {
        //Create new rows
        foreach (Transform it in rowContainer)
        {
            Destroy(it.gameObject);
        }
        foreach (Alliance alliance in rankedAlliances)
        {
            GameObject go = Instantiate(rowPrefab, rowContainer);
            Alliance newAlliance = alliance;
            SetAllianceRowData(newAlliance, go);
        }
        flagGraphInUse = false;
    }

    private void UpdateAllianceRows()
    {
        int index = 0;
        foreach (Transform it in rowContainer)
        {
            GameObject go = it.gameObject;

            // Same count assumption as UpdateCityRows, checked in RemapGraph against
            // rankedAlliances.
            Alliance alliance = rankedAlliances[index];
            SetAllianceRowData(alliance, go);
            index++;
        }
    }

    private void SetAllianceRowData(Alliance alliance, GameObject go)
    {
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() => ClickAlliance(alliance));

        go.GetComponent<Image>().color = alliance.GetColor();
        go.GetComponentInChildren<TextMeshProUGUI>().color = Color.black;

        // Same leader ratio as the city and nation bars, using each alliance's GetArea.
        go.GetComponent<Image>().fillAmount = ((float)alliance.GetArea()) / rankedAlliances[0].GetArea();
        go.GetComponentInChildren<TextMeshProUGUI>().text = $"{alliance.name} ({alliance.GetArea()})";
        go.GetComponentInChildren<TextMeshProUGUI>().color = alliance.GetTextColor();
    }
}
