/// <summary>
/// Currencies a level-complete reward can pay out.
/// </summary>
public enum ScoreRewardType
{
	PremiumCurrency,
	SoftCurrency,
	Energy
}
