/*
 * Name-change view: Show fills Username from the backend user, and OK sends a non-empty name to
 * the backend, going back on both success and failure.
 */
using UnityEngine;

public class GUIBuildRegisterMenu : GUIBuildViewModel
{
	public string Username
	{
		get;
		set;
	}
	
	public GUIBuildRegisterMenu()
	{
	}

	public override void Show()
	{
		base.Show();
		Username = PersistentSingleton<BackendServices>.instance.User.Name;
	}

	public void OK()
	{
		if (Username.IsNotNullOrEmpty())
		{
			PersistentSingleton<BackendServices>.instance.ChangeUserName(Username, OnChangeUserNameSuccess, OnChangeUserNameFailed);
		}
	}

	private void OnChangeUserNameSuccess()
	{
		GoBack();
	}

	private void OnChangeUserNameFailed(string error)
	{
		GoBack();
	}
}
