// Stand-in for the Foundation library for Unity's localization (namespace Foundation): LocalizationService holds the
// texts of the current language, read from the game's CSV files (ReadCSVFromWeb: one "key,text" row a line, quoted
// fields as in CSV), and answers them by key; its Language (kept in PlayerPrefs) raises OnLanguageChanged.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Foundation
{
	public class LocalizationService
	{
		const string LanguagePrefsKey = "Foundation.LocalizationService.Language";

		static LocalizationService instance;

		/// <summary>File name to its texts (key to text), in the order the files were read.</summary>
		readonly Dictionary<string, Dictionary<string, string>> files = new Dictionary<string, Dictionary<string, string>>();
		readonly List<string> fileOrder = new List<string>();

		LanguageInfo language;

		public static event Action<LocalizationService> OnLanguageChanged;

		public static LocalizationService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LocalizationService();
				}
				return instance;
			}
		}

		/// <summary>The current language: the one saved last, else the first of LanguageInfo.All.</summary>
		public LanguageInfo Language
		{
			get
			{
				if (language == null)
				{
					string saved = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);
					language = Array.Find(LanguageInfo.All, l => l.Name == saved) ?? LanguageInfo.All[0];
				}
				return language;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				language = value;
				PlayerPrefs.SetString(LanguagePrefsKey, value.Name);
				var handler = OnLanguageChanged;
				if (handler != null)
				{
					handler(this);
				}
			}
		}

		/// <summary>Forgets every text read.</summary>
		public void ResetFiles()
		{
			files.Clear();
			fileOrder.Clear();
		}

		/// <summary>Reads a CSV of texts (the content of a downloaded file) as the named file, replacing an earlier one.</summary>
		public void ReadCSVFromWeb(string fileName, string csvContent)
		{
			var texts = new Dictionary<string, string>();
			foreach (var row in ParseCSV(csvContent))
			{
				if (row.Count >= 2 && row[0].Trim().Length > 0)
				{
					texts[row[0].Trim()] = row[1];
				}
			}
			if (!files.ContainsKey(fileName))
			{
				fileOrder.Add(fileName);
			}
			files[fileName] = texts;
		}

		/// <summary>The text of the key from any file (the first read that has it); the key itself when none has it.</summary>
		public string Get(string key)
		{
			return Get(key, key);
		}

		/// <summary>The text of the key from any file (the first read that has it); the fallback when none has it.</summary>
		public string Get(string key, string fallback)
		{
			if (key != null)
			{
				foreach (var fileName in fileOrder)
				{
					string text;
					if (files[fileName].TryGetValue(key, out text))
					{
						return text;
					}
				}
			}
			return fallback;
		}

		/// <summary>The text of the key in that file; the key itself when the file or key is missing.</summary>
		public string GetFromFile(string file, string key)
		{
			return GetFromFile(file, key, key);
		}

		/// <summary>The text of the key in that file; the fallback when the file or key is missing.</summary>
		public string GetFromFile(string file, string key, string fallback)
		{
			Dictionary<string, string> texts;
			string text;
			if (file != null && key != null && files.TryGetValue(file, out texts) && texts.TryGetValue(key, out text))
			{
				return text;
			}
			return fallback;
		}

		/// <summary>CSV rows: fields split by commas; a quoted field may hold commas, line breaks and doubled quotes.</summary>
		static List<List<string>> ParseCSV(string content)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			bool fieldStarted = false;
			for (int i = 0; i < content.Length; i++)
			{
				char c = content[i];
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < content.Length && content[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
						{
							quoted = false;
						}
					}
					else
					{
						field.Append(c);
					}
				}
				else if (c == '"' && field.Length == 0)
				{
					quoted = true;
					fieldStarted = true;
				}
				else if (c == ',')
				{
					row.Add(field.ToString());
					field.Length = 0;
					fieldStarted = true;
				}
				else if (c == '\n' || c == '\r')
				{
					if (fieldStarted || field.Length > 0 || row.Count > 0)
					{
						row.Add(field.ToString());
						rows.Add(row);
					}
					row = new List<string>();
					field.Length = 0;
					fieldStarted = false;
				}
				else
				{
					field.Append(c);
					fieldStarted = true;
				}
			}
			if (fieldStarted || field.Length > 0 || row.Count > 0)
			{
				row.Add(field.ToString());
				rows.Add(row);
			}
			return rows;
		}
	}
}
