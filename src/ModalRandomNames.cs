/*
 * Edits the user's random name lists (prefixes, suffixes, full names, alliance names) in four text
 * fields. ShowPage loads each list into its field as comma-separated text and opens the modal with
 * a scale and fade tween. Confirm hands the four strings to RandomNamesV2 for parsing and saving,
 * and closes only when that reports success. While the modal is open it is held in the input
 * movement blockers.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalRandomNames : MySingleton<ModalRandomNames> 
{
    [Header("Main")]
    [SerializeField]
    private TMP_InputField prefixes;
    [SerializeField]
    private TMP_InputField suffixes;
    [SerializeField]
    private TMP_InputField fullNames;
    [SerializeField]
    private TMP_InputField allianceNames;

    [Header("Modal")]
    [SerializeField]
    private Transform modalWindow;
    [SerializeField]
    private Image darkBackground;
    [SerializeField]
    private Button confirmButton;
    [SerializeField]
    private Button declineButton;

    public bool isActive;

    private Sequence _sequence;

    private const float UI_TRANSITION_TIME = 0.5f;

    #region Show
    public void ShowPage()
    {
        // Settings judged too long for the UI are never loaded into the fields; the alert is shown
        // instead and the modal stays closed.
        if (RandomNamesV2.Instance.userSettings.IsTooLongForUI())
        {
            ModalAlertPanel.Instance.Show("Can't edit file here.", "Your RandomNameSettings.json file is too long to be edited in the game UI. Edit the file directly instead.", true);
            return;
        }

        // Each list becomes one string such as "North, South", and SaveNewSettings later receives
        // the edited text in this same form.
        prefixes.text = string.Join(", ", RandomNamesV2.Instance.userSettings.firstNames);
        suffixes.text = string.Join(", ", RandomNamesV2.Instance.userSettings.lastNames);
        fullNames.text = string.Join(", ", RandomNamesV2.Instance.userSettings.fullNames);
        allianceNames.text = string.Join(", ", RandomNamesV2.Instance.userSettings.allianceNames);

        Show();
    }

    private void Start()
    {
        // Hidden until ShowPage runs; the buttons are wired once here.
        modalWindow.gameObject.SetActive(false);
        darkBackground.enabled = false;

        confirmButton.onClick.AddListener(Confirm);
        declineButton.onClick.AddListener(Decline);
    }

    public void Confirm()
    {
        // A false result keeps the modal open with the user's edits so they can be corrected.
        if(RandomNamesV2.Instance.SaveNewSettings(prefixes.text, suffixes.text, fullNames.text, allianceNames.text)) {
            Close();
        }
    }

    public void Decline()
    {
        Close();
    }

    private void Show()
    {

        modalWindow.gameObject.SetActive(true);
        Inputs.Instance?.movementBlockers.Add(this);
        darkBackground.enabled = true;

        // Killing without completion keeps an unfinished close tween from later hiding the
        // reopened window through its OnComplete.
        _sequence.Kill(false);
        isActive = true;
        _sequence = DOTween.Sequence();

        _sequence.SetUpdate(true)
        .Append(modalWindow.DOScale(Vector3.one, UI_TRANSITION_TIME).From(Vector3.zero))
        .Join(darkBackground.DOColor(Constants.UI_TRANSPARENT_BLACK_2, UI_TRANSITION_TIME).From(Color.clear));
    }

    private void Close()
    {
        // Cleared immediately, before the close animation ends.
        isActive = false;
        Inputs.Instance?.movementBlockers.Remove(this);
        _sequence.Kill(false);
        _sequence = DOTween.Sequence();
        _sequence.SetUpdate(true)
        .Append(modalWindow.DOScale(Vector3.zero, UI_TRANSITION_TIME).From(Vector3.one))
        .Join(darkBackground.DOColor(Color.clear, UI_TRANSITION_TIME).From(Constants.UI_TRANSPARENT_BLACK_2))
        .OnComplete(() =>
        {
            modalWindow.gameObject.SetActive(false);
            darkBackground.enabled = false;
        }); ;
    }
    #endregion

    private void OnDisable()
    {
        _sequence.Kill(false);
    }

}
