using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class ProfanityFilter : PersistentSingleton<ProfanityFilter>
{
	public const string CENSORED_WORD = "*****";

	public const string URL_PATTERN = "(http|https|ftp|)\\://|[a-zA-Z0-9\\-\\.]+\\.[a-zA-Z](:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&amp;%\\$#\\=~])*[^\\.\\,\\)\\(\\s](.)*?$";

	public const string EMAIL_PATTERN = "^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\\.[a-zA-Z]{2,4}(.)*?$";

	public const string SPECIAL_CHARACTERS = "[.,:;-_+=\\/?!*&^%$#@]";

	public List<string> bannedWords;

	private TextAsset bannedWordsFile;

	public readonly string[] stringSeparators = new string[2] { "\r\n", "\n" };

	private Regex urlRegex;

	private Regex mailRegex;

	public void LoadBannedWords()
	{
		bannedWordsFile = Resources.Load("Localization/banned_words/banned_words", typeof(TextAsset)) as TextAsset;
		bannedWords = new List<string>();
		if (bannedWordsFile != null)
		{
			// Each line of the file is split on "," or ";" and its second field is the banned
			// word. A line with fewer than two fields throws.
			string[] array = bannedWordsFile.text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
			string[] array2 = array;
			foreach (string obj in array2)
			{
				string[] array3 = obj.Split(new string[2] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries);
				bannedWords.Add(array3[1]);
			}
		}
		else
		{
			Debug.LogError("Banned Words File in ProfanityFilter is null!");
		}
	}

	public bool ContainsBannedWord(string text)
	{
		// Splits only on spaces, so a banned word joined to punctuation is still caught, because
		// IsBanned matches substrings.
		string[] array = text.ToLower().Split(' ');
		for (int i = 0; i < array.Length; i++)
		{
			if (IsBanned(array[i]))
			{
				return true;
			}
		}
		return false;
	}

	public bool CensoreBannedWords(ref string text, out int hits)
	{
		bool result = false;
		string text2 = string.Empty;
		int num = 0;
		string[] array = text.Split(' ');
		for (int i = 0; i < array.Length; i++)
		{
			// Punctuation is stripped and case is lowered before matching, but a hit replaces the
			// whole original token.
			string text3 = Regex.Replace(array[i].ToLower(), "[.,:;-_+=\\/?!*&^%$#@]", string.Empty);
			if (IsBanned(text3))
			{
				array[i] = "*****";
				result = true;
				num++;
			}
			// Rebuilt with single spaces, so runs of spaces keep their empty tokens and the
			// spacing is preserved.
			text2 += array[i];
			if (i < array.Length - 1)
			{
				text2 += " ";
			}
		}
		text = text2;
		hits = num;
		return result;
	}

	public void CensoreURL(ref string text)
	{
		string text2 = string.Empty;
		string[] array = text.Split(' ');
		for (int i = 0; i < array.Length; i++)
		{
			MatchCollection matchCollection = urlRegex.Matches(array[i]);
			foreach (Match item in matchCollection)
			{
				array[i] = "*****";
			}
			// Reads the token again after the URL pass; a token already replaced cannot match the
			// e-mail pattern.
			matchCollection = mailRegex.Matches(array[i]);
			foreach (Match item2 in matchCollection)
			{
				array[i] = "*****";
			}
			text2 += array[i];
			if (i < array.Length - 1)
			{
				text2 += " ";
			}
		}
		text = text2;
	}

	public bool IsBanned(string word)
	{
		// Substring match: any word that contains a banned entry counts, so short entries also
		// catch longer, harmless words.
		string text = bannedWords.FirstOrDefault((string w) => word.Contains(w.ToLower()));
		return text.IsNotNullOrEmpty();
	}

	protected override void Awake()
	{
		base.Awake();
		LoadBannedWords();
		urlRegex = new Regex("(http|https|ftp|)\\://|[a-zA-Z0-9\\-\\.]+\\.[a-zA-Z](:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&amp;%\\$#\\=~])*[^\\.\\,\\)\\(\\s](.)*?$", RegexOptions.IgnoreCase);
		mailRegex = new Regex("^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\\.[a-zA-Z]{2,4}(.)*?$", RegexOptions.IgnoreCase);
	}
}
