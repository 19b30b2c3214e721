/*
 * Draws one city's marker on the map. Initialize binds the marker to a City, places it on that
 * city's tile and subscribes to selection and destruction events; it must be called before the
 * first Update, because every per-frame step reads city. Each frame it recolours the dot, shows or
 * hides the name, gold and icon labels based on camera zoom and capital status, and advances the
 * city's revolt progress during active, unpaused play. Hovering enlarges the dot and highlights
 * the labels. A press opens either the in-game city popup or the setup city view.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CityLogic : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public City city;

    [SerializeField] TextMeshProUGUI nationName, cityName;

    [Space]
    [SerializeField] RectTransform goldBackgroundRect;
    [SerializeField] RectTransform goldIconRect;
    [SerializeField] TextMeshProUGUI goldText; string previousGoldText;

    [Space]
    [SerializeField] Image dot;
    [SerializeField] GameObject redHighlight;
    [SerializeField] GameObject iconRow, sleepIcon, puppetIcon, brokeIcon, badLuckIcon, goodLuckIcon;
    [SerializeField] GameObject particles;

    Camera mainCamera;

    public void Initialize(City _city)
    {
        name = "CityLogic " + _city.name;

        mainCamera = Camera.main;

        city = _city;
        transform.position = Map.grid.GetWorldPosition(_city.tile, true);
        // Applied immediately so the dot has the right colour before the first Update.
        UpdateGraphic();

        Session.Instance.selectedNationChanged += OnSelectedNationChanged;
        city.onCityDestroyed += CityDestroyed;
    }

    /// <summary>
    /// Undoes both subscriptions made in Initialize, so a disabled or destroyed marker stops
    /// receiving events.
    /// </summary>
    void OnDisable()
    {
        Session.Instance.selectedNationChanged -= OnSelectedNationChanged;
        city.onCityDestroyed -= CityDestroyed;
    }

    void CityDestroyed()
    {
        Destroy(gameObject);
    }

    private void OnSelectedNationChanged(Nation nation)
    {
        // Highlights the city only when a nation is selected that is its rightful owner but not
        // its current owner.
        redHighlight.SetActive(nation != null && nation != city.owner && city.rightfulOwner == nation);
    }

    void Update()
    {
        // While the area painter is active, the dot stops catching clicks unless cities are being
        // spawned.
        dot.raycastTarget = !AreaPainter.Instance.IsActive() || AreaPainter.Instance.IsSpawningCities();
        UpdateGraphic();
        UpdateNameTexts();

        UpdateGold();
        UpdateIcons();

        UpdateRevoltChance();
    }

    void UpdateRevoltChance()
    {
        if (Session.Instance.activeStateOn && !Session.Instance.gamePaused && city.owner != null)
        {
            // At war, with revolts enabled and the settlement counting as a city, progress rises
            // 0.7 per second, or falls 0.2 per second if the owner suppresses revolts. Otherwise
            // it decays by 0.6 per second, or 0.9 per second when suppressing. For example, 10
            // seconds of unsuppressed war adds 7.
            if (WorldAISettings.Instance.aiSettings.revolts && city.isCity() && city.owner.IsAtWar())
            {
                city.RevoltProgress += Time.deltaTime * (city.owner.isSuppressingRevolts ? -.2f : .7f);
            }
            else
            {
                city.RevoltProgress -= Time.deltaTime * (city.owner.isSuppressingRevolts ? .9f : .6f);
            }
        }

        // A threshold of 70 toggles the particles. A value of exactly 70 leaves them as they are,
        // and this check runs even while paused.
        if (city.RevoltProgress > 70 && !particles.activeSelf)
        {
            particles.SetActive(true);
        }
        else if (city.RevoltProgress < 70 && particles.activeSelf)
        {
            particles.SetActive(false);
        }
    }

    public void LateUpdate()
    {
        // Resizes only when the text changed, to the icon width plus the text's preferred width.
        // This runs after Update has already set the new gold text.
        if (goldText.text != previousGoldText)
        {
            previousGoldText = goldText.text;
            goldBackgroundRect.sizeDelta = new Vector2(goldIconRect.sizeDelta.x + goldText.preferredWidth, goldBackgroundRect.sizeDelta.y);
        }
    }

    void UpdateGold()
    {
        if (goldBackgroundRect.gameObject.activeSelf)
        {
            // The gold label shows only for capitals, in the active state, with gold display on.
            // SetActive is called only on transitions.
            if (!Session.Instance.activeStateOn || !Settings.displayGold || !city.tile.isTheCapital())
            {
                goldBackgroundRect.gameObject.SetActive(false);
                return;
            }

            goldText.text = city.owner.storedBns.ToString();
        }
        else
        {
            if (Session.Instance.activeStateOn && Settings.displayGold && city.tile.isTheCapital())
            {
                goldText.text = city.owner.storedBns.ToString();
                goldBackgroundRect.gameObject.SetActive(true);
            }
        }
    }

    void UpdateNameTexts()
    {
        if (cityName.gameObject.activeSelf)
        {
            if (!cityName.text.Equals(city.name))
            {
                cityName.text = city.name;
            }

            // City names show only when the orthographic size is 10 or less and city names are
            // enabled.
            if (mainCamera.orthographicSize > 10 || !Settings.displayCityNames)
            {
                cityName.gameObject.SetActive(false);
            }
        }
        else if (mainCamera.orthographicSize <= 10 && Settings.displayCityNames)
        {
            if (!cityName.text.Equals(city.name))
            {
                cityName.text = city.name;
            }
            cityName.gameObject.SetActive(true);
        }

        if (nationName.gameObject.activeSelf)
        {
            // An ownerless city clears the nation label and leaves the method, which is its last
            // step.
            if (city.owner == null)
            {
                nationName.text = "";
                return;
            }

            if (!nationName.text.Equals(city.owner.name))
            {
                nationName.text = city.owner.name;
            }

            // The nation label shows only on capitals, at an orthographic size of 55 or less, when
            // ShowSmallNationName allows that owner.
            if (mainCamera.orthographicSize > 55 || !city.tile.isTheCapital() || !Settings.ShowSmallNationName(city.owner))
            {
                nationName.gameObject.SetActive(false);
            }
        }
        else if (mainCamera.orthographicSize <= 55 && city.tile.isTheCapital() && Settings.ShowSmallNationName(city.owner))
        {
            nationName.text = city.owner != null ? city.owner.name : "";
            nationName.gameObject.SetActive(true);
        }
    }

    void UpdateIcons()
    {
        // The icon row is turned on here only for capitals, and UpdateGraphic turns it off for
        // non-capitals every frame. Icons turned on here get their contents on the next frame's
        // UpdateGraphic.
        if (!iconRow.activeSelf && Session.Instance.activeStateOn && Settings.displayIcons && city.tile.isTheCapital())
        {
            iconRow.SetActive(true);
        }
        else if (iconRow.activeSelf)
        {
            if (!Session.Instance.activeStateOn || !Settings.displayIcons || !city.tile.isTheCapital())
            {
                iconRow.SetActive(false);
            }
        }
    }

    void UpdateGraphic()
    {
        // Capitals are red. Otherwise core cities are green, cities above 70 revolt progress are
        // pale red, and the rest are white.
        if (city.tile.isTheCapital())
        {
            dot.color = Color.red;
        }
        else
        {
            dot.color = city.isCore() ? Color.green : (city.RevoltProgress > 70) ? new Color32(255, 177, 177, 255) : Color.white;
            iconRow.SetActive(false);
        }

        if (iconRow.activeInHierarchy)
        {
            sleepIcon.SetActive(city.owner.aiDisabled);
            puppetIcon.SetActive(city.owner.IsPuppet());
            // The broke icon shows once the owner's StoredBns drops below 1.
            brokeIcon.SetActive(city.owner.StoredBns < 1);
            badLuckIcon.SetActive(city.owner.LowCE());
            goodLuckIcon.SetActive(city.owner.HighCE());
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Clicks do nothing unless Settings.fullVersion is set.
        if (Settings.fullVersion)
        {
            if (Session.Instance.activeStateOn)
            {
                CityPopup.Instance.Activate(city);
            }
            else
            {
                SetupCityView.Instance.ActivateCityView(city);
            }

            UISounds.Instance.PlaySmallButtonClick();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        dot.rectTransform.DOScale(2f, 0.3f);
        // Moves the marker to last sibling so the hovered city draws above neighbouring markers.
        gameObject.transform.SetAsLastSibling();

        nationName.color = cityName.color = Color.yellow;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        dot.rectTransform.DOScale(1f, 0.3f);

        nationName.color = cityName.color = Color.white;
    }
}
