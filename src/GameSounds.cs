/*
 * Singleton that plays event sounds through the AudioSource on its object, with volume following
 * camera zoom through zoomSoundCurve. Each clip plays at most once per frame, because PlaySound
 * records it and LateUpdate clears the record.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSounds : MySingleton<GameSounds>
{
    public AnimationCurve zoomSoundCurve;

    public AudioClip warDeclaration;
    public AudioClip peaceResolution;
    public AudioClip allianceJoin;
    public AudioClip puppetSound;
    public AudioClip death;
    public AudioClip spawn;
    public AudioClip coins;

    AudioSource audioSource;

    List<AudioClip> clipsPlayedThisFrame = new List<AudioClip>();

    public override void Awake()
    {
        base.Awake();

        audioSource = GetComponent<AudioSource>();

        Inputs.onZoom += UpdatePopupVolume;
    }
    
    void OnDisable()
    {
        Inputs.onZoom -= UpdatePopupVolume;
    }

    void UpdatePopupVolume(float zoom, Vector2 limits)
    {
        // Maps zoom to 0–1 between limits.x and limits.y; e.g. limits (2, 10) and zoom 6 give 0.5,
        // and the curve's value at 0.5 becomes the volume.
        audioSource.volume = zoomSoundCurve.Evaluate((zoom - limits.x) / (limits.y - limits.x));
    }

    #region Region Events
    public void PlayWarSound()
    {
        PlaySound(warDeclaration);
    }

    public void PlayPeaceSound()
    {
        PlaySound(peaceResolution);
    }

    public void PlayAllyJoinSound()
    {
        PlaySound(allianceJoin);
    }

    public void PlayDeathSound()
    {
        PlaySound(death);
    }

    public void PlaySpawnSound()
    {
        PlaySound(spawn);
    }

    public void PlayCoinSound()
    {
        PlaySound(coins);
    }

    public void PlayPuppetSound()
    {
        PlaySound(puppetSound);

    }

    void PlaySound(AudioClip clip)
    {
        // Keeps many same-frame events, such as several deaths, from stacking one clip; different
        // clips still play together.
        if (clipsPlayedThisFrame.Contains(clip))
        {
            return;
        }
        else
        {
            clipsPlayedThisFrame.Add(clip);

            // PlayOneShot lets clips overlap and scales them by the source volume set above.
            audioSource.PlayOneShot(clip);
        }
    }

    private void LateUpdate()
    {
        clipsPlayedThisFrame.Clear();
    }
    #endregion

}
