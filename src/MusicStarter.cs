using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the looping music track and fades it in and out. Fades run on unscaled time, so they also
/// finish while the game is paused.
/// </summary>
public class MusicStarter : MySingleton<MusicStarter>
{
    [SerializeField] AudioClip music;
    [SerializeField] float maxVolume = 1f;
    [SerializeField] float fadeOutTime = 1f;

    AudioSource audioSource;
    Coroutine fade;

    public override void Awake()
    {
        base.Awake();

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = music;
        audioSource.loop = true;
        audioSource.volume = 0;
    }

    /// <summary>
    /// Starts the track if it is not playing yet and raises the volume from where it is, so a fade
    /// in during a fade out turns back without a jump.
    /// </summary>
    public void FadeMusicIn(float t)
    {
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
        StartFade(maxVolume, t, false);
    }

    public void FadeMusicOut()
    {
        StartFade(0, fadeOutTime, true);
    }

    void StartFade(float target, float duration, bool stopAtEnd)
    {
        if (fade != null)
        {
            StopCoroutine(fade);
        }
        fade = StartCoroutine(Fade(target, duration, stopAtEnd));
    }

    IEnumerator Fade(float target, float duration, bool stopAtEnd)
    {
        float start = audioSource.volume;
        float time = 0;
        while (time < duration)
        {
            time += Time.unscaledDeltaTime;
            audioSource.volume = Mathf.Lerp(start, target, time / duration);
            yield return null;
        }
        audioSource.volume = target;
        if (stopAtEnd)
        {
            audioSource.Stop();
        }
        fade = null;
    }
}
