using System.Collections.Generic;

/// <summary>
/// The context panel presets, one of each type, made from their templates on Init (GUIManager
/// does it at start; GetPreset does it if nobody did). Every GUIContextPanelPresetsSet&lt;T&gt;
/// reads the same presets; T is the preset class the caller expects back.
/// </summary>
public class GUIContextPanelPresetsSet<T> where T : GUIContextPanelPresetBase
{
	private static GUIContextPanelPresetsSet<T> instance;

	private readonly Dictionary<GUIContextPanelPresetType, GUIContextPanelPresetBase> presets = new Dictionary<GUIContextPanelPresetType, GUIContextPanelPresetBase>();

	public static GUIContextPanelPresetsSet<T> Instance
	{
		get { return instance ?? (instance = new GUIContextPanelPresetsSet<T>()); }
	}

	/// <summary>
	/// Makes every preset from its template, replacing what was there.
	/// </summary>
	public void Init()
	{
		presets.Clear();
		presets[GUIContextPanelPresetType.Clan] = GUIContextPanelPresetClan.CreateFromTemplate();
		presets[GUIContextPanelPresetType.Ranking] = GUIContextPanelPresetRanking.CreateFromTemplate();
	}

	/// <summary>
	/// The preset of that type, as T; throws InvalidCastException when it is another class.
	/// </summary>
	public static T GetPreset(GUIContextPanelPresetType type)
	{
		var shared = GUIContextPanelPresetsSet<GUIContextPanelPresetBase>.Instance;
		if (shared.presets.Count == 0)
		{
			shared.Init();
		}
		return (T)shared.presets[type];
	}
}
