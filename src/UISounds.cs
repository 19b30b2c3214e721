using UnityEngine;

/// <summary>
/// Interface sounds: button clicks, the brush and map clicks. All play as one-shots on the same
/// source, so they never cut each other off.
/// </summary>
public class UISounds : MySingleton<UISounds>
{
    public AudioClip buttonClick;
    public AudioClip smallButtonClick;
    public AudioClip brush;
    public AudioClip mapClick;

    AudioSource audioSource;

    public override void Awake()
    {
        base.Awake();

        audioSource = GetComponent<AudioSource>();
    }

    public void PlayButtonClick()
    {
        PlaySound(buttonClick);
    }

    public void PlaySmallButtonClick()
    {
        PlaySound(smallButtonClick);
    }

    public void PlayBrushSound()
    {
        PlaySound(brush);
    }

    public void PlayMapClickSound()
    {
        PlaySound(mapClick);
    }

    void PlaySound(AudioClip clip)
    {
        if (clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
