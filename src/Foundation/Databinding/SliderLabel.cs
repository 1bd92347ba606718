/*
 * Shows the value of the nearest Slider on this object or its parents in a sibling Text, updating
 * on every slider change and once in Awake. With MakeInt the value is multiplied by 100 and
 * rounded, so 0.456 shows as 46; otherwise the raw float is shown. A non-empty FormatString is
 * applied with the value as argument {0}.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SliderLabel")]
	[RequireComponent (typeof (Text))]
	public class SliderLabel : MonoBehaviour 
	{
		protected bool IsInit					= false;
		public string FormatString				= string.Empty;
		public bool MakeInt;
		
		protected Text Label;
		protected Slider MySlider;
		
		protected void Awake()
		{
			Label = GetComponent<Text>();
			
			// we get the slider binding to show the value in percentages
			MySlider = GetComponentInParent<Slider>();
			MySlider.onValueChanged.AddListener(this.SetPercent);
			SetPercent(MySlider.value);
		}
		
		public void SetPercent(float value)
		{
			if (Label)
			{
				if (this.MakeInt)
				{
					int integerValue = Mathf.RoundToInt(value * 100);
					if (string.IsNullOrEmpty(this.FormatString))
					{
						this.Label.text = integerValue.ToString();
					}
					else
					{
						this.Label.text = string.Format(this.FormatString, integerValue);
					}
				}
				else
				{
					if (string.IsNullOrEmpty(this.FormatString))
					{
						this.Label.text = value.ToString();
					}
					else
					{
						this.Label.text = string.Format(this.FormatString, value);
					}
				}
			}
		}
	}
}
