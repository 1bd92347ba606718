/*
 * Each time the object is enabled, waits one frame and then makes it the EventSystem's selected
 * object. Before that it simulates a pointer click on a sibling InputField if there is one.
 * DisableOnMobile skips all of this on mobile platforms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SelectOnEnable")]
	public class SelectOnEnable : MonoBehaviour 
	{		
		public bool DisableOnMobile		= false;
		
		void OnEnable()
		{
			if (DisableOnMobile && Application.isMobilePlatform)
				return;

			StartCoroutine(OnEnableAsync());
		}
		
		private IEnumerator OnEnableAsync()
		{
			yield return 1;
			EventSystem es = EventSystem.current;
			InputField inputfield = gameObject.GetComponent<InputField>();
			if (inputfield != null)
			{
				inputfield.OnPointerClick(new PointerEventData(es));
			}
			es.SetSelectedGameObject(this.gameObject);
		}
	}
}
