/*
 * Relays calls from a shopper character's animations to six callbacks supplied by Initialize, and
 * plays merchant audio through the shared GlobalAudioContainer singleton. Until Initialize runs,
 * or after Clear, each relay method does nothing because its callback is null. The Animator and
 * randomizer are found among the children on first access and then cached. Disabling the component
 * stops any merchant audio.
 */
using Core.Enums;
using UnityEngine;

public class GUIBuildShopperCharacterAnimHelper : MonoBehaviour
{
	private System.Action onCheckItOutAnimationStarted;

	private System.Action onContemptAnimationStarted;

	private System.Action onInfoAnimationStarted;

	private System.Action onFacepalmAnimationStarted;

	private System.Action onMoneyTributeAnimationStarted;

	private System.Action onNosePickingAnimationStarted;

	private Animator animator;

	private ShopperCharacterAnimationRandomizer randomizer;

	/// <summary>
	/// On first access this searches the children and caches what it finds; if nothing is found,
	/// the cached value stays null and every later access searches again.
	/// </summary>
	public Animator Animator => animator ?? (animator = GetComponentInChildren<Animator>());

	public ShopperCharacterAnimationRandomizer Randomizer => randomizer ?? (randomizer = GetComponentInChildren<ShopperCharacterAnimationRandomizer>());

	/// <summary>
	/// The randomizer receives the shopper before any callback is stored, so a missing randomizer
	/// child throws before the callbacks are set.
	/// </summary>
	public void Initialize(GUIBuildShopCharacterController shopper, System.Action onCheckItOutAnimationStarted, System.Action onContemptAnimationStarted, System.Action onInfoAnimationStarted, System.Action onFacepalmAnimationStarted, System.Action onMoneyTributeAnimationStarted, System.Action onNosePickingAnimationStarted)
	{
		Randomizer.Initialize(shopper);
		this.onCheckItOutAnimationStarted = onCheckItOutAnimationStarted;
		this.onContemptAnimationStarted = onContemptAnimationStarted;
		this.onInfoAnimationStarted = onInfoAnimationStarted;
		this.onFacepalmAnimationStarted = onFacepalmAnimationStarted;
		this.onMoneyTributeAnimationStarted = onMoneyTributeAnimationStarted;
		this.onNosePickingAnimationStarted = onNosePickingAnimationStarted;
	}

	private void OnDisable()
	{
		// Merchant audio is stopped only when the container instance exists; the play methods
		// below make no such check.
		if (PersistentSingleton<GlobalAudioContainer>.instance != null)
		{
			PersistentSingleton<GlobalAudioContainer>.instance.StopMerchantAudio();
		}
	}

	/// <summary>
	/// The null-conditional invoke makes each relay do nothing before Initialize or after Clear.
	/// </summary>
	public void OnFacepalmAnimationStarted()
	{
		onFacepalmAnimationStarted?.Invoke();
	}

	public void OnCheckItOutAnimationStarted()
	{
		onCheckItOutAnimationStarted?.Invoke();
	}

	public void OnInfoAnimationStarted()
	{
		onInfoAnimationStarted?.Invoke();
	}

	public void OnContemptAnimationStarted()
	{
		onContemptAnimationStarted?.Invoke();
	}

	public void OnMoneyTributeAnimationStarted()
	{
		onMoneyTributeAnimationStarted?.Invoke();
	}

	public void OnNosePickingAnimationStarted()
	{
		onNosePickingAnimationStarted?.Invoke();
	}

	public void CheckItOutAudio()
	{
		// Each audio method uses the container instance without a null check, so it needs that
		// instance to exist.
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.CheckItOut);
	}

	public void CongratulationsAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.Congratulations);
	}

	public void NosePickingAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.NosePicking);
	}

	public void FacepalmAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.Facepalm);
	}

	public void MoneyTributeAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.MoneyTribute);
	}

	public void InfoAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.Info);
	}

	public void ContemptAudio()
	{
		PersistentSingleton<GlobalAudioContainer>.instance.PlayMerchantAudio(MerchantAudioType.Contempt);
	}

	/// <summary>
	/// Drops every stored callback so later relay calls do nothing; the cached Animator and
	/// randomizer are kept.
	/// </summary>
	public void Clear()
	{
		onFacepalmAnimationStarted = null;
		onCheckItOutAnimationStarted = null;
		onContemptAnimationStarted = null;
		onInfoAnimationStarted = null;
		onMoneyTributeAnimationStarted = null;
		onNosePickingAnimationStarted = null;
	}

	public void AnimationTrigger(string triggerName)
	{
		Animator.SetTrigger(triggerName);
	}

	public int PlayRandomWelcomeCase()
	{
		// The integer overload of Random.Range excludes its upper bound, so the result is 0 or 1.
		int integer = Random.Range(0, 2);
		Animator.SetTrigger("Welcome");
		Animator.SetInteger("WelcomeAnimation", integer);
		// Returns the chosen variant so the caller knows which welcome animation the
		// WelcomeAnimation parameter selected.
		return integer;
	}
}
