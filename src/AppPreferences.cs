using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Settings of the application itself (chosen server, build stage), kept in their own file in the
/// data folder, apart from PlayerPrefs, so clearing the player's prefs leaves them. The file is
/// read on first use; IsReady tells whether it has been read.
/// </summary>
public static class AppPreferences
{
	private const string fileName = "AppPreferences.json";

	private static Dictionary<string, string> values;

	public static bool IsReady
	{
		get
		{
			Load();
			return values != null;
		}
	}

	/// <summary>
	/// Null when the key was never set.
	/// </summary>
	public static string GetValue(string key)
	{
		Load();
		string value;
		return values.TryGetValue(key, out value) ? value : null;
	}

	/// <summary>
	/// Stores the value and writes the file at once.
	/// </summary>
	public static void SetValue(string key, string value)
	{
		Load();
		values[key] = value;

		string path = FilePath;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(values));
	}

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, fileName); }
	}

	private static void Load()
	{
		if (values != null)
		{
			return;
		}

		string path = FilePath;
		Dictionary<string, string> loaded = null;
		if (File.Exists(path))
		{
			loaded = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
		}

		values = loaded ?? new Dictionary<string, string>();
	}
}
