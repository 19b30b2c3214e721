/*
 * Covers scene changes with a full-screen image tweened between black and clear. FadeToScene
 * blocks clicks, darkens the screen over one second, then quits or loads a scene. FadeIn waits
 * briefly, then clears the screen and stops it catching raycasts; the two music flags decide
 * whether music fades along with it.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FadeCanvas : MySingleton<FadeCanvas>
{
    [SerializeField] private Image screen;
    [SerializeField] private TextMeshProUGUI loadingText;

    public bool fadeMusicIn;
    public bool fadeMusicOut;

    private IEnumerator FadeInAfterOneFrame()
    {
        // The screen stays black for one frame and then 0.1 seconds of unscaled time before the
        // fade starts.
        yield return null; yield return new WaitForSecondsRealtime(0.1f);
        loadingText.gameObject.SetActive(false);
        screen.DOColor(new Color(0, 0, 0, 0), 1).OnComplete(() => screen.raycastTarget = false);

        if (fadeMusicIn)
        {
            MySingleton<MusicStarter>.Instance.FadeMusicIn(1f);
        }
    }

    public void FadeIn()
    {
        StartCoroutine(FadeInAfterOneFrame());
    }

    public void FadeToScene(int sceneId)
    {
        screen.raycastTarget = true;

        if (fadeMusicOut)
        {
            MySingleton<MusicStarter>.Instance.FadeMusicOut();
        }

        // SetUpdate(true) runs the tween on unscaled time, so the fade still finishes while the
        // game is paused.
        screen.DOColor(Color.black, 1).SetUpdate(true).OnComplete(delegate
        {
            // A negative id quits the application instead of loading a scene.
            if (sceneId < 0) { Application.Quit(); return; }

            loadingText.gameObject.SetActive(true);
            SceneManager.LoadScene(sceneId);
        });
    }

    public void TurnOff()
    {
        screen.color = new Color(0, 0, 0, 0);
        screen.raycastTarget = false;
    }
}
