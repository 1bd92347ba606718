// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): ButtonBinder, which calls a
// command of the model when the Button on its object is clicked (or when Call is called, as ButtonKey does).
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[RequireComponent(typeof(Button))]
	public class ButtonBinder : BindingBase
	{
		[HideInInspector]
		public BindingInfo OnClickBinding = new BindingInfo { BindingName = "OnClick", Filters = BindingFilter.Commands };

		protected Button Button;

		protected bool IsInit;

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
			Button = GetComponent<Button>();
			if (Button != null)
			{
				Button.onClick.AddListener(Call);
			}
		}

		/// <summary>Calls the bound command (nothing when unbound).</summary>
		public void Call()
		{
			if (string.IsNullOrEmpty(OnClickBinding.MemberName))
			{
				return;
			}
			SetValue(OnClickBinding.MemberName, null);
		}
	}
}
