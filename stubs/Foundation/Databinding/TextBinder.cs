// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): TextBinder, which shows a bound
// value in the Text on its object, through FormatString ({0} is the value) when one is set.
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[RequireComponent(typeof(Text))]
	public class TextBinder : BindingBase
	{
		/// <summary>Format of the shown text, {0} being the value; empty shows the value as it is.</summary>
		public string FormatString;

		[HideInInspector]
		public BindingInfo LabelBinding = new BindingInfo { BindingName = "Label", Filters = BindingFilter.Properties };

		protected Text Label;

		protected bool IsInit;

		object lastValue;

		private void Awake()
		{
			Init();
		}

		public override void Init()
		{
			if (IsInit)
			{
				return;
			}
			IsInit = true;
			Label = GetComponent<Text>();
			LabelBinding.Action = UpdateLabel;
		}

		/// <summary>Shows the text again (after FormatString changed): from the model when bound, else the last value.</summary>
		public void OnBindingRefresh()
		{
			Init();
			if (Context != null && Context.DataInstance != null && !string.IsNullOrEmpty(LabelBinding.MemberName))
			{
				UpdateLabel(GetValue(LabelBinding.MemberName));
			}
			else
			{
				UpdateLabel(lastValue);
			}
		}

		void UpdateLabel(object value)
		{
			lastValue = value;
			if (Label == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(FormatString))
			{
				Label.text = value == null ? string.Empty : value.ToString();
			}
			else
			{
				Label.text = string.Format(FormatString, value);
			}
		}
	}
}
