using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    //  Component that controls tutorial NPC and it's dialog 
    /// </summary>
    public class TutorialTutor3DController : MonoBehaviour
    {
        public RectTransform dialog;
        public TextMeshProUGUI dialogProText;
        public TutorialDialogCloudSpikeController dialogSpikeController;
        public GameObject tutorialArrow;

        /// <summary>
        /// Dialog predefinded positions for tutorial.
        /// </summary>
        TutorUIPlaceHolder[] placeHolders;
        Coroutine writeTextCoroutine;

        /// <summary>
        /// Characters revealed per second of real time.
        /// </summary>
        const float writingTextSpeed = 30;
        const float defaultFontSize = 36;
        const float fontSizeLimit_TextProTopMarginsOtherFontSizes = 32.5f;

        /// <summary>
        /// Top margin by line count (one, two, three or more lines), for fonts above the size
        /// limit.
        /// </summary>
        int[] textProTopMarginsDefaultFontSize = new int[] { 73, 50, 38 };
        int[] textProTopMarginsOtherFontSizes = new int[] { 73, 57, 38 };

        bool isTutorTalking;

        /// <summary>
        /// Get if dialog is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is dialog visible; otherwise, <c>false</c>.</value>
        public bool IsDialogVisible
        {
            get { return dialog.gameObject.activeInHierarchy; }
        }

        public bool IsTutorTalking
        {
            get { return this.isTutorTalking; }
        }

        /// <summary>
        /// Show the specified text, position, animationState, dialogPos, dialogSpikeSlot, dialogPosOffset and isTutorialArrowVisible with optional callback.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="position">Position.</param>
        /// <param name="animationState">Animation state.</param>
        /// <param name="dialogPos">Dialog position.</param>
        /// <param name="dialogSpikeSlot">Dialog spike slot.</param>
        /// <param name="dialogPosOffset">Dialog position offset.</param>
        /// <param name="isTutorialArrowVisible">If set to <c>false</c> TutorialArrow will not be visible.</param>
        /// <param name="callback">Callback is called when text has written.</param>
        public void Show(string text, TutorPositionSet position, Tutor3DAnimation animationState,
            TutorDialogPredefinedPos dialogPos, DialogSpikeSlot dialogSpikeSlot,
            Vector2 dialogPosOffset, bool isTutorialArrowVisible = true, System.Action callback = null)
        {
            //hide tutorialArrow
            this.tutorialArrow.SetActive(false);

            // show cloud
            TutorUIPlaceHolder dimensions = null;
            // The first placeholder with a matching positionSet wins.
            for (int i = 0, count = placeHolders.Length; i < count; i++)
            {
                if (placeHolders[i].positionSet == position)
                {
                    dimensions = placeHolders[i];
                    break; //this prevents instantiating Dictionary
                }
            }

            if (dimensions == null)
            {
                Debug.LogError("Position set for " + position + " not found");
                // Returns before anything is shown, so an earlier dialog stays as it was and the
                // callback is never called.
                return;
            }

            dimensions.SetDialog(this.dialog, dialogPos, dialogPosOffset);
            PersistentSingleton<GUICommon>.instance.Tutor3DObject.Show(position, animationState);
            this.dialog.gameObject.SetActive(true);

            dialogSpikeController.SetSpike(dialogSpikeSlot);

            // in case there is an existing process, it should be stopped
            if (writeTextCoroutine != null)
            {
                // Stopping an earlier typing run also drops its callback and leaves its tap
                // handler subscribed.
                StopCoroutine(writeTextCoroutine);
            }

            writeTextCoroutine = StartCoroutine(WriteText(text, isTutorialArrowVisible, callback));
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public void Hide()
        {
            if (PersistentSingleton<GUICommon>.instance && PersistentSingleton<GUICommon>.instance.Tutor3DObject)
            {
                PersistentSingleton<GUICommon>.instance.Tutor3DObject.Hide();
            }

            this.dialog.gameObject.SetActive(false);
            this.tutorialArrow.SetActive(false);

            // A stopped run never calls its callback.
            if (writeTextCoroutine != null)
            {
                StopCoroutine(writeTextCoroutine);
            }

            isTutorTalking = false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        void Start()
        {
            TutorialDecorator.instance.SetTutor3DController(this);
            // Placeholders are collected in Start, so Show before Start would throw on a null
            // array.
            this.placeHolders = GetComponentsInChildren<TutorUIPlaceHolder>();
        }

        /// <summary>
        /// Writes the text.
        /// </summary>
        /// <returns></returns>
        /// <param name="text">Text.</param>
        /// <param name="isTutorialArrowVisible">If set to <c>false</c> TutorialArrow will not be visible, default: true.</param>
        /// <param name="callback">Callback.</param>
        IEnumerator WriteText(string text, bool isTutorialArrowVisible = true, System.Action callback = null)
        {
            isTutorTalking = false;

            dialogProText.text = text;
            dialogProText.maxVisibleCharacters = 0;

            //get the Update place
            yield return new WaitForEndOfFrame();
            SetProperMargin();
            yield return new WaitForEndOfFrame();
            SetProperMargin();

            //-----Tap during call (to end character writing early)----//
            bool isSkipTextSuccess = false;
            PointerController.PointerEvent tapEvent = (int pointerId, Vector2 screenPos) =>
            {
                isSkipTextSuccess = true;
            };

            //Listen to tap during the call
            PointerController.instance.eventMainPointerUp += tapEvent;

            // Real time is used so a paused or slowed Time.timeScale does not change the typing
            // speed.
            float startTime = Time.realtimeSinceStartup;
            isTutorTalking = true;

            while (dialogProText.maxVisibleCharacters < text.Length)
            {
                // Reveal count is elapsed seconds times the speed, e.g. 2 s gives 60 characters.
                dialogProText.maxVisibleCharacters = (int)((Time.realtimeSinceStartup - startTime) * writingTextSpeed);

                yield return null;

                // A tap is checked after the yield, so typing finishes early within one frame.
                if (isSkipTextSuccess)
                {
                    break;
                }
            }

            //No need to listen to tap, after the dialog writing is done
            PointerController.instance.eventMainPointerUp -= tapEvent;

            //used for skipping
            dialogProText.maxVisibleCharacters = 999999;

            this.tutorialArrow.SetActive(isTutorialArrowVisible);
            isTutorTalking = false;

            // call callback if there is some
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Sets proper margin for dialogProText.
        /// (In TextMeshPro font size with line cound is a ratio so different fontSizes with same linecount have diffenet ize texts).
        /// (Order is important because of defaultFontSize).
        /// </summary>
        void SetProperMargin()
        {
            // Line counts beyond the table use the last entry, e.g. 5 lines use index 2.
            int letsUseThisIndex = dialogProText.LineNumber < textProTopMarginsDefaultFontSize.Length ? dialogProText.LineNumber : textProTopMarginsDefaultFontSize.Length - 1;
            // Fonts above 32.5 use the default-size table, smaller fonts use the other one; they
            // differ only for two lines (50 against 57).
            int proTopMargin = dialogProText.fontSize > fontSizeLimit_TextProTopMarginsOtherFontSizes ? textProTopMarginsDefaultFontSize[letsUseThisIndex] : textProTopMarginsOtherFontSizes[letsUseThisIndex];

            dialogProText.margin = new Vector4(dialogProText.margin.x, proTopMargin, dialogProText.margin.z, dialogProText.margin.w);
        }
    }

}
