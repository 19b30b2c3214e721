/*
 * Opens Steam's floating on-screen keyboard when the attached TMP input field is selected, only
 * when Steam is initialized, in Big Picture mode and on a Steam Deck. The keyboard area is full
 * screen width and 100 pixels tall, placed near the top or the bottom of the screen.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class SteamDeckTextInput : MonoBehaviour
{
    public bool keyboardToTop;
    private TMP_InputField inputField;

    void OnEnable()
    {
        inputField = GetComponent<TMP_InputField>();
        inputField.onSelect.AddListener(OpenKeyboard);
        
    }

    void OnDisable()
    {
        inputField.onSelect.RemoveListener(OpenKeyboard);
    }

    private void OpenKeyboard(string text)
    {
        if (!SteamManager.Initialized) { return; }
        if (!SteamUtils.IsSteamInBigPictureMode() || !SteamUtils.IsSteamRunningOnSteamDeck()) { return; }

        // Rectangle starts at x 50; y is 10 for the top or Screen.height - 100 so the box sits on
        // the bottom edge.
        if (keyboardToTop)
        {
            SteamUtils.ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeSingleLine, 50, 10, Screen.width, 100);
        }
        else
        {
            SteamUtils.ShowFloatingGamepadTextInput(EFloatingGamepadTextInputMode.k_EFloatingGamepadTextInputModeModeSingleLine, 50, Screen.height - 100, Screen.width, 100);
        }
    }
}
