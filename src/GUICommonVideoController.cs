/*
 * Shows the video background once per component instance and, when the backend is enabled, waits
 * each frame until login. It then either marks the video finished, hides the background and resets
 * the loading screen, or, while the tutorial is unfinished and at its Start stage, registers a
 * flow point and adds an AudioSource. IsVideoFinished also becomes true when the splash controller
 * reports its splash finished.
 */
using System;
using System.Collections;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

public class GUICommonVideoController : MonoBehaviour
{
    public static Action onVideoStarted;
    public static Action onVideoFinished;

    public ProImage videoBG;
    public RawImage videoImage;

    AudioSource audioSource;
    IEnumerator playCoroutine;
    bool wasAlreadyShownInThisSession;
    bool isVideoFinished;
    SubtitleController subtitleController;


    public bool IsAnyVideoVisible
    {
        get
        {
            return videoBG.gameObject.activeInHierarchy;
        }
    }
    public bool IsVideoFinished
    {
        get
        {
            return isVideoFinished;
        }
    }


    void Awake()
    {
        // Expects a SubtitleController on the same GameObject.
        subtitleController = this.gameObject.GetComponent<SubtitleController>();
        subtitleController.loadSubtitles("TutorialSubtitles");

        isVideoFinished = false;
        // Removed in OnDestroy, so the static delegate keeps no reference to a destroyed
        // component.
        GUICommonSplashesController.onSplashScreenFinished += OnSplashScreenFinished;
        videoBG.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GUICommonSplashesController.onSplashScreenFinished -= OnSplashScreenFinished;
    }

    void OnSplashScreenFinished()
    {
        isVideoFinished = true;
    }
    
    public void Play()
    {
        Debug.Log("[Video] Play");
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
        Debug.Log("[Video] PlayCoroutine");
        videoBG.gameObject.SetActive(true);
        // Only the background is shown at this point; the video image stays hidden.
        videoImage.gameObject.SetActive(false);

        // wait until loggined
        if (BackendServices.instance.IsEnabled)
        {
            while (!BackendServices.instance.IsLoggedIn)
            {
                yield return null;
            }
        }
        if (User.LocalUser.TutorialFinished || User.LocalUser.TutorialStage != UserTutorialStage.Start)
        {
            isVideoFinished = true;
            videoBG.gameObject.SetActive(false);
            LoadingScreen.instance.Reset();
        }
        else
        {
            GameFlowAnalyser.RegisterFlowPoint("VideoPrepare");

            audioSource = gameObject.AddComponent<AudioSource>();
            // The added source does not start playing on its own.
            audioSource.playOnAwake = false;
        }
    }

}
