/// <summary>
/// Subjects of a support ticket, in dropdown order. PleaseSelect is the placeholder at index 0 and
/// is not a valid choice. The localization keys are SUPPORT_CATEGORY_&lt;NAME&gt;.
/// </summary>
public enum SupportCategory
{
	PleaseSelect,
	Bug,
	Payment,
	Account,
	Other
}
