/*
 * Tints the attached Image by the hour of day and, from December 1 through early January, swaps
 * the basic particles for two snow systems and fades in a glow. Start sets the tint first, then
 * runs the winter check, and isWinter decides whether the glow tweens are touched later.
 */
using System;
using AssetKits.ParticleImage;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;


public class BackgroundManager : MonoBehaviour
{
    private Image mainBackground;
    [SerializeField] private ParticleImage basicParticles;
    [SerializeField] private ParticleImage snowParticles1;
    [SerializeField] private ParticleImage snowParticles2;
    [SerializeField] private Image winterGlow;

    private bool isWinter;

    void Awake() {
        mainBackground = GetComponent<Image>();
    }
    void Start() {
        SetBackgroundBrightness();
        SetUpWinterTheme();
    }
    void SetUpWinterTheme() {
        DateTime now = DateTime.Now;
        DateTime DecStart = new DateTime(now.Year, 12, 1);
        DateTime JanEnd = new DateTime(now.Year, 1, 7);

        if (now >= DecStart || now <= JanEnd) {
            isWinter = true;
            basicParticles.gameObject.SetActive(false);
            snowParticles1.gameObject.SetActive(true);
            snowParticles2.gameObject.SetActive(true);
            // Alpha starts at zero so the glow stays invisible until the delayed fade.
            winterGlow.color = new Color(1,1,1,0);
            winterGlow.gameObject.SetActive(true);
            StartCoroutine(FadeSnowAfterOneFrame());
        }
    }

    private IEnumerator FadeSnowAfterOneFrame() {
        yield return null;
        yield return new WaitForSecondsRealtime(0.1f);
        winterGlow.DOFade(1, 6f);
    }
    public void FadeOutWinter() {
        if (isWinter) {
            // Kills the running fade-in so the two fades do not compete.
            winterGlow.DOKill();
            winterGlow.DOFade(0.5f, 2f);
        }
    }

    void OnDestroy() {
        if (isWinter) {
            winterGlow.DOKill();
        }
    }

    void SetBackgroundBrightness() {
        float timeValue = GetValueBasedOnTime(); // 0 = Noon, 1 = Midnight
        // At timeValue 1 this gives saturation 0.35 and value 0.7, and at 0 it gives 0.1 and 1.
        mainBackground.color = Color.HSVToRGB(0.6472222f, 0.1f + 0.25f * timeValue, 1 - 0.3f * timeValue);
    }

    /// <summary>
    /// For example, 21:00 gives 3/6 = 0.5, 03:00 gives 1 - 3/6 = 0.5, midnight gives 1, and 06:00
    /// to 17:59 give 0.
    /// </summary>
    float GetValueBasedOnTime() {
        DateTime now = DateTime.Now;
        int hour = now.Hour;

        if (hour >= 18 || hour < 6) {
            if (hour >= 18) {
                return (hour - 18) / 6f;
            }
            return 1 - hour / 6f;
        }
        return 0f;
    }
}
