/*
 * Drives a speech bubble with a typewriter effect. Show stores the text, restarts the "Show"
 * animation and stops any running typing or hide coroutine. OnShowAnimationFinished then starts
 * WriteText, which sets the top margin from the rendered line count and font size, reveals
 * characters over real time, and finally schedules DelayedHide, which calls Hide. The two
 * coroutine fields double as running flags, so each coroutine runs at most one instance at a time.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class GUIBuildShopWindowShopperSpeechBubbleController : MonoBehaviour
{
	public TextMeshProUGUI speechText;

	private Animator animator;
	private string textToShow = null;
	private bool isShown = false;

	private const float fontSizeLimit_TextProTopMarginsOtherFontSizes = 33;
	private int[] textProTopMargins = { 76, 57, 38 };

	// textProTopMarginsDefaultFontSize[index] = y means that for
	// TextMeshProUGUI.LineNumber == index and for TextMeshProUGUI.Fontsize > fontSizeLimit_TextProTopMarginsOtherFontSizes
	// text's margin (specifically TextMeshProUGUI.Margin.margin.y) should be y
	private int[] textProTopMarginsDefaultFontSize = { 90, 67, 40, 17, 0 };

	// textProTopMarginsOtherFontSizes[index] = y means that for
	// TextMeshProUGUI.LineNumber == index and for TextMeshProUGUI.Fontsize <= fontSizeLimit_TextProTopMarginsOtherFontSizes
	// text's margin (specifically TextMeshProUGUI.Margin.margin.y) should be y
	private int[] textProTopMarginsOtherFontSizes = { 90, 67, 40, 27, 15 };

	public bool IsShown
	{
		get
		{
			return this.isShown;
		}
	}

	void Awake()
	{
		this.animator = base.GetComponent<Animator>();
	}

	#region Coroutines

	private const float textVisibilityTime = 2; //2 sec
	private const float textVisiblityPerCharacter = 0.05f;

	private const float writingTextSpeed = 30; //30 chars per sec
	private IEnumerator writeTextCoroutine = null;
	private IEnumerator delayedHideCoroutine = null;

	private IEnumerator WriteText()
	{             
		this.speechText.text = this.textToShow;

		// The full text is assigned with no visible characters, so layout can count lines before
		// anything appears.
		this.speechText.maxVisibleCharacters = 0;
		yield return new WaitForEndOfFrame();

		// The margin is applied after a frame so LineNumber reflects the new text. It is applied
		// again after another frame, once layout has updated with that margin.
		SetProperMargin();
		yield return new WaitForEndOfFrame();          

		SetProperMargin();

		float startTime = Time.realtimeSinceStartup;

		while (this.speechText.maxVisibleCharacters < this.textToShow.Length)
		{
			// The count comes from elapsed real time, for example 0.5 s × 30 gives 15 characters.
			// This is unaffected by Time.timeScale.
			this.speechText.maxVisibleCharacters = (int)((Time.realtimeSinceStartup - startTime) * writingTextSpeed);
			yield return null;
		}

		// After the loop, every character is made visible, even if the count overshot the text
		// length.
		this.speechText.maxVisibleCharacters = 999999;

		if (this.delayedHideCoroutine == null)
			this.StartCoroutine(this.delayedHideCoroutine = this.DelayedHide((textVisiblityPerCharacter * textToShow.Length) + textVisibilityTime));

		this.writeTextCoroutine = null;
	}

	private void SetProperMargin()
    {        
		// Line counts beyond the table clamp to its last index, so LineNumber 7 uses index 4.
		int lineNumber = this.speechText.LineNumber < this.textProTopMarginsDefaultFontSize.Length ? this.speechText.LineNumber : this.textProTopMarginsDefaultFontSize.Length - 1;

		int topMargin = this.speechText.fontSize > fontSizeLimit_TextProTopMarginsOtherFontSizes 
			? this.textProTopMarginsDefaultFontSize[lineNumber] 
			: this.textProTopMarginsOtherFontSizes[lineNumber];

		// Only the y component, the top margin, changes; the other sides are kept.
		this.speechText.margin = new Vector4(this.speechText.margin.x, topMargin, this.speechText.margin.z, this.speechText.margin.w);
	}

	private IEnumerator DelayedHide(float seconds)
	{
		yield return new WaitForSeconds(seconds);

		this.Hide();

		this.delayedHideCoroutine = null;
	}

	#endregion

	public void Initialize()
	{
		
	}

	public void Show(string text)
	{
		this.textToShow = text;
		this.speechText.text = string.Empty;

		this.animator.Play("Show", 0, 0);
		this.isShown = true;

		// Stopping the writer here lets OnShowAnimationFinished start a fresh one for the new
		// text.
		if (this.writeTextCoroutine != null)
		{
			this.StopCoroutine(this.writeTextCoroutine);
			this.writeTextCoroutine = null;
		}
		if (this.delayedHideCoroutine != null)
		{
			this.StopCoroutine(this.delayedHideCoroutine);
			this.delayedHideCoroutine = null;
		}
	}

	public void Hide()
	{
		this.animator.Play("Hide");
		this.isShown = false;
	}

	public void OnShowAnimationFinished()
	{
		// Typing starts only if no writer is already running.
		if (this.writeTextCoroutine == null)
			this.StartCoroutine(this.writeTextCoroutine = this.WriteText());
	}
}
