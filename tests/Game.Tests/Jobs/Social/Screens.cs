// What a player presses on the social screens of the base, as the host's scenes hold them: text typed into a screen's
// field, a tap on a panel, a button of the context panel that a tap opens, the popup's accept.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Tests.Jobs.Social
{
	static class Screens
	{
		public static GUIBuild Gui
		{
			get { return Singleton<GUIBuild>.instance; }
		}

		/// <summary>
		/// A submenu of the clan menu.
		/// </summary>
		public static T Clan<T>() where T : Component
		{
			return Gui.ClanMenu.clanMenuController.GetComponentInChildren<T>(true);
		}

		/// <summary>
		/// Types into a screen's input field.
		/// </summary>
		public static void Type(object screen, string field, string text)
		{
			((TMPro.TMP_InputField)Field(screen, field)).text = text;
		}

		/// <summary>
		/// The text a screen's input field or label shows.
		/// </summary>
		public static string Text(object screen, string field)
		{
			object shown = Field(screen, field);
			TMPro.TMP_InputField input = shown as TMPro.TMP_InputField;
			return input != null ? input.text : ((TMPro.TMP_Text)shown).text;
		}

		static object Field(object screen, string field)
		{
			for (Type t = screen.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f.GetValue(screen);
				}
			}
			throw new MissingFieldException(screen.GetType().Name, field);
		}

		public static PointerEventData Tap()
		{
			return new PointerEventData(EventSystem.current) { position = new Vector2(400f, 300f) };
		}

		/// <summary>
		/// The labels of the context panel's buttons that show.
		/// </summary>
		public static string[] ContextButtons()
		{
			return GUIContextPanel.Instance.GetComponentsInChildren<GUIContextPanelButtonPanel>(false).Select(b => b.label.text).ToArray();
		}

		public static void PressContextButton(string label)
		{
			GUIContextPanel.Instance.GetComponentsInChildren<GUIContextPanelButtonPanel>(false).Single(b => b.label.text == label).OnClick();
		}

		public static void AcceptPopup()
		{
			PopupWindow.instance.genericPopup.OnAcceptClick();
		}
	}
}
