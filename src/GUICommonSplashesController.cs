/*
 * Shows a one-time timed splash: the coroutine turns the background on, raises the logo's alpha
 * from 0 to 1 over fadeInTime, holds it for logoTime, lowers it back over fadeOutTime, then fires
 * the static callbacks, hides the background and resets the loading screen. Play starts that
 * coroutine at most once per component instance. IsAnySplashVisible reads the background state
 * that only Awake and the coroutine change.
 */
using System;
using System.Collections;
using UIPro;
using UnityEngine;

public class GUICommonSplashesController : MonoBehaviour
{
    public static Action onSpalshScreenFadeoutStart;               //!< Invoked before splash screen fadeout starts.
    public static Action onSpalshScreenFadeoutEnd;                 //!< Invoked when splash screen fadeout ends.
    public static Action onSplashScreenFinished;

    public ProImage galmetecSplashBG;
    public ProImage galmetecSplashLogo;

    public float fadeInTime = 1f;
    public float logoTime = 3f;
    public float fadeOutTime = 1f;

    IEnumerator playCoroutine;
    bool wasAlreadyShownInThisSession;


    public bool IsAnySplashVisible
    {
        get
        {
            return galmetecSplashBG.gameObject.activeInHierarchy;
        }
    }


    void Awake()
    {
        // Kept hidden until Play, so IsAnySplashVisible is false before the splash starts.
        galmetecSplashBG.gameObject.SetActive(false);
    }

    public void Play()
    {
        // Set after the first start, so any later call does nothing, even after the splash ends.
        if (wasAlreadyShownInThisSession)
        {
            return;
        }

        if (playCoroutine != null)
        {
            StopCoroutine(playCoroutine);
            playCoroutine = null;
        }

        StartCoroutine(playCoroutine = PlayCoroutine());
        wasAlreadyShownInThisSession = true;
    }

    IEnumerator PlayCoroutine()
    {

        GameFlowAnalyser.RegisterFlowPoint("GalmetecSplash");
        galmetecSplashBG.gameObject.SetActive(true);

        // Phase ends are checked against Time.time from this start, so with 1, 3 and 1 seconds the
        // hold ends at 4s and the fade-out at 5s.
        float startTime = Time.time;
        float timeElapsed = 0f;

        float totalLogoTime = fadeInTime + logoTime + fadeOutTime;

        // fade in
        galmetecSplashLogo.color = new Color(galmetecSplashLogo.color.r, galmetecSplashLogo.color.g, galmetecSplashLogo.color.b, 0f);
        do
        {
            // Mathf.Lerp clamps its factor, so if timeElapsed overshoots fadeInTime the alpha
            // stays at 1.
            galmetecSplashLogo.color = new Color(galmetecSplashLogo.color.r, galmetecSplashLogo.color.g, galmetecSplashLogo.color.b, Mathf.Lerp(0f, 1f, timeElapsed / fadeInTime));
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        while (Time.time - startTime < fadeInTime);

        // wait
        while (Time.time - startTime < fadeInTime + logoTime)
        {
            yield return null;
        }

        // The fade-out flow point is only registered when a listener is subscribed.
        if (onSpalshScreenFadeoutStart != null)
        {
            onSpalshScreenFadeoutStart();
            GameFlowAnalyser.RegisterFlowPoint("GalmetecSplash_Fadeout");
        }
        // fase out
        yield return null;
        // Restarted so the fade-out factor runs from 0 to fadeOutTime.
        timeElapsed = 0f;
        do
        {
            galmetecSplashLogo.color = new Color(galmetecSplashLogo.color.r, galmetecSplashLogo.color.g, galmetecSplashLogo.color.b, Mathf.Lerp(1f, 0f, timeElapsed / fadeOutTime));
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        while (Time.time - startTime < totalLogoTime);

        if (onSpalshScreenFadeoutEnd != null)
        {
            onSpalshScreenFadeoutEnd();
            GameFlowAnalyser.RegisterEndFlowPoint("GalmetecSplash_Fadeout");
        }

        if (onSplashScreenFinished != null)
        {
            onSplashScreenFinished();
        }

        galmetecSplashBG.gameObject.SetActive(false);

        // Restarts the loading screen's timer, slider and part so its progress counts from the end
        // of the splash.
        LoadingScreen.instance.Reset();

        GameFlowAnalyser.RegisterEndFlowPoint("GalmetecSplash");
    }
}
