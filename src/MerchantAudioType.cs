/// <summary>
/// The shop merchant's voice lines, played from his animations.
/// </summary>
public enum MerchantAudioType
{
	CheckItOut,
	Congratulations,
	NosePicking,
	Facepalm,
	MoneyTribute,
	Info,
	Contempt
}
