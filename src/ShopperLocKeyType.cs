/// <summary>
/// Kinds of the shop merchant's speech lines. The localization keys are
/// SHOPPER_&lt;TYPE&gt;_&lt;n&gt;, built from these names in declaration order.
/// </summary>
public enum ShopperLocKeyType
{
	Welcome_Long,
	Welcome_Short,
	Congratulations,
	Facepalm,
	Contempt,
	Info
}
