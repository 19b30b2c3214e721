/*
 * Restores saved mixer levels at startup and converts between a slider scale and mixer values,
 * saving each change in PlayerPrefs under the mixer parameter's name.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioLevelManager : MySingleton<AudioLevelManager>
{
    [SerializeField] AudioMixer audioMixer;

    public static readonly string gameAudioKey = "Game Volume";
    public static readonly string uiAudioKey = "UI Volume";
    public static readonly string musicAudioKey = "Music Volume";

    void Start()
    {
        // Saved values are mixer values, not slider values; music defaults to -10 and the others
        // to 0.
        audioMixer.SetFloat(gameAudioKey, PlayerPrefs.GetInt(gameAudioKey, 0));
        audioMixer.SetFloat(uiAudioKey, PlayerPrefs.GetInt(uiAudioKey, 0));
        audioMixer.SetFloat(musicAudioKey, PlayerPrefs.GetInt(musicAudioKey, -10));
    }
    public int GetValue(string key)
    {
        audioMixer.GetFloat(key, out float value);
        // The slider value is the mixer value plus 40, so mixer 0 reads as 40.
        return Mathf.RoundToInt(value + 40);
    }
    public void SetValue(string key, float value)
    {
        value -= 40;
        // Slider values of 0 or below become -80 rather than -40; SetValue(0) stores -80, after
        // which GetValue returns -40.
        if (value <= -40)
        {
            value = -80;
        }
        audioMixer.SetFloat(key, value);
        PlayerPrefs.SetInt(key, (int)value);
    }
}
