/// <summary>
/// Backend "UpdateUserGameSettings": the user's game settings that the server keeps (the language).
/// </summary>
public class UpdateUserGameSettingsRequest : Request
{
	public UpdateUserGameSettingsRequest() : base("UpdateUserGameSettings")
	{
	}

	public UpdateUserGameSettingsRequest UpdateUserLanguage(Language language)
	{
		AddAttribute("language", language.ToString());
		return this;
	}
}
