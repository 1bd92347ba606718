/*
 * Shows a 2D tutor portrait with a typed-out speech dialog, and is marked obsolete in favour of a
 * 3D tutor. Show finds the child TutorUIPlaceHolder whose positionSet matches the request, sets
 * the expression sprite, and moves the portrait into that placeholder's slot. It then lets the
 * placeholder position the dialog, shows both, and reveals the text over time in a WriteText
 * coroutine. The coroutine handle and the saved maxVisibleCharacters value are shared between Show
 * and WriteText, so an interrupted reveal can be stopped and undone. Hide hides both objects and
 * stops the merchant audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Utilities.Tutorial2
{
	[Obsolete("Use instead TutorialTutor3DController")]
	public class TutorialTutorController : MonoBehaviour
	{
		//Objects
		public RectTransform tutorDisplay;
		public RectTransform dialog;
		public TextMeshProUGUI textPro;

		//Containers
		TutorUIPlaceHolder[] placeHolders;
		TutorExpress tutorExpress;
		Coroutine writeTextCoroutine;
		int storedMaxVisibleCharValue;

		//Constants
		private const float writingTextSpeed = 30f;  //per sec
		int[] textProTopMargins = { 76, 57, 38 };

		//Fields
		[HeaderAttribute("Express list")]
		[SerializeField]
		private Sprite Express01;
		[SerializeField]
		private Sprite Express02;
		[SerializeField]
		private Sprite Express03;
		[SerializeField]
		private Sprite Express04;
		[SerializeField]
		private Sprite Express05;

		//Properties
		public Sprite tutorExpressImage
		{
			// Maps the current tutorExpress to one of the five serialized sprites; any other value
			// yields null, which then becomes the ProImage sprite.
			get
			{
				switch (tutorExpress)
				{
					case TutorExpress.Express01:
						return Express01;
					case TutorExpress.Express02:
						return Express02;
					case TutorExpress.Express03:
						return Express03;
					case TutorExpress.Express04:
						return Express04;
					case TutorExpress.Express05:
						return Express05;
					default:
						return null;
				}
			}
		}

		[Obsolete]
		public void Show(string text, TutorPositionSet position, TutorExpress express, TutorDialogPredefinedPos dialogPos, Vector2 dialogPosOffset)
		{
			// Takes the first placeholder whose positionSet matches. placeHolders is filled in
			// Awake, and when none match Show logs an error and returns with nothing changed or
			// shown.
			TutorUIPlaceHolder properPlaceHolder = null;
			for (int i = 0, iMax = placeHolders.Length; i < iMax; i++)
			{
				if (placeHolders[i].positionSet == position)
				{
					properPlaceHolder = placeHolders[i];
					break;
				}
			}
			if (properPlaceHolder == null)
			{
				Debug.LogError("Position set for " + position + " not found");
				return;
			}

			this.tutorExpress = express;
			this.tutorDisplay.GetComponent<ProImage>().sprite = this.tutorExpressImage;

			tutorDisplay.SetParent(properPlaceHolder.tutorDisplaySlot);
			// A position other than the two corners throws here, after the sprite has already been
			// swapped and the portrait already reparented.
			switch (position)
			{
				case TutorPositionSet.BottomRight:
					this.tutorDisplay.anchoredPosition = new Vector2(0f, 0f);
					break;
				case TutorPositionSet.BottomLeft:
					this.tutorDisplay.anchoredPosition = new Vector2(1f, 0f);
					break;
				default:
					throw new ArgumentOutOfRangeException("position", position, null);
			}

			properPlaceHolder.SetDialog(dialog, dialogPos, dialogPosOffset);

			this.tutorDisplay.gameObject.SetActive(true);
			this.dialog.gameObject.SetActive(true);

			// Starting another Show while text is still typing stops the previous WriteText
			// coroutine and restores the stored visible character count first.
			if (writeTextCoroutine != null)
			{
				StopCoroutine(writeTextCoroutine);
				this.textPro.maxVisibleCharacters = storedMaxVisibleCharValue;
			}
			writeTextCoroutine = StartCoroutine(WriteText(text));
		}

		[Obsolete]
		public void Hide()
		{
			this.tutorDisplay.gameObject.SetActive(false);
			this.dialog.gameObject.SetActive(false);

			PersistentSingleton<GlobalAudioContainer>.instance.StopMerchantAudio();
		}

		private void Awake()
		{
			this.placeHolders = GetComponentsInChildren<TutorUIPlaceHolder>();
		}

		private void Start()
		{
		}

		[Obsolete]
		IEnumerator WriteText(string text)
		{
			this.textPro.text = text;

			//Fix top margin according to number of lines !!!
			int properTopMarginIx = this.textPro.LineNumber < textProTopMargins.Length ? this.textPro.LineNumber : textProTopMargins.Length - 1;
			// The index is clamped to the last margin entry, so LineNumber 0 gives a top margin of
			// 76, 1 gives 57, and 2 or any higher value gives 38.
			this.textPro.margin = new Vector4(
				this.textPro.margin.x,
				textProTopMargins[properTopMarginIx],
				this.textPro.margin.z,
				this.textPro.margin.w
			);

			//Store maxVisibleCharacters value
			int tempMaxVisibleCharValue = this.textPro.maxVisibleCharacters;
			// The value is kept both locally, to restore at the end, and in a field, so Show can
			// restore it when it stops this coroutine early.
			storedMaxVisibleCharValue = tempMaxVisibleCharValue;
			//reset maxVisibleCharacters for writing animation
			this.textPro.maxVisibleCharacters = 0;

			float startTime = Time.time;
			// Characters appear at writingTextSpeed per second from startTime, so after 0.5 s,
			// (int)(0.5 * 30) = 15 are visible. The loop ends once the count reaches text.Length.
			while (this.textPro.maxVisibleCharacters < text.Length)
			{
				//Calculate the currently displayed site of the dialog message
				this.textPro.maxVisibleCharacters = (int)((Time.time - startTime) * writingTextSpeed);

				yield return null;
			}

			this.textPro.maxVisibleCharacters = tempMaxVisibleCharValue;
			// The handle is cleared once typing completes, so the next Show does not try to stop a
			// finished coroutine or restore the value twice.
			writeTextCoroutine = null;
		}
	}




}
