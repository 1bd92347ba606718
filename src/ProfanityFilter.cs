/*
 * Loads banned words from a Resources text file at Awake and uses them to detect or mask words in
 * chat text, split on single spaces. Detection is a substring test against each banned entry, so a
 * banned "bad" also flags "badge". Censoring replaces a whole matching word with five asterisks
 * and joins the words back with single spaces; CensoreURL does the same for words matching the URL
 * or email regex, which Awake builds after loading the list.
 */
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

	/// <summary>
	/// Each line must hold at least two fields split on comma or semicolon, and the second field is
	/// the word; a line with fewer fields makes fields[1] throw.
	/// </summary>
	public void LoadBannedWords()
	{
		bannedWordsFile = Resources.Load("Localization/banned_words/banned_words", typeof(TextAsset)) as TextAsset;
		bannedWords = new List<string>();
		if (bannedWordsFile != null)
		{
			string[] lines = bannedWordsFile.text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string[] fields = line.Split(new string[2] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries);
				bannedWords.Add(fields[1]);
			}
		}
		else
		{
			Debug.LogError("Banned Words File in ProfanityFilter is null!");
		}
	}

	/// <summary>
	/// The text is lowercased, but punctuation is not stripped here, unlike in CensoreBannedWords.
	/// </summary>
	public bool ContainsBannedWord(string text)
	{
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

	/// <summary>
	/// Splitting on ' ' keeps empty entries, so runs of spaces survive the rejoin. Example: "hi
	/// bad!" with "bad" banned strips "!" from the second word for the test, replaces it with
	/// "*****" and returns "hi *****" with hits = 1.
	/// </summary>
	public bool CensoreBannedWords(ref string text, out int hits)
	{
		bool result = false;
		string censored = string.Empty;
		int hitCount = 0;
		string[] words = text.Split(' ');
		for (int i = 0; i < words.Length; i++)
		{
			string bareWord = Regex.Replace(words[i].ToLower(), "[.,:;-_+=\\/?!*&^%$#@]", string.Empty);
			if (IsBanned(bareWord))
			{
				words[i] = "*****";
				result = true;
				hitCount++;
			}
			censored += words[i];
			if (i < words.Length - 1)
			{
				censored += " ";
			}
		}
		text = censored;
		hits = hitCount;
		return result;
	}

	/// <summary>
	/// Any URL or email match anywhere in a word replaces the whole word; this needs Awake to have
	/// built both regexes.
	/// </summary>
	public void CensoreURL(ref string text)
	{
		string censored = string.Empty;
		string[] words = text.Split(' ');
		for (int i = 0; i < words.Length; i++)
		{
			MatchCollection matchCollection = urlRegex.Matches(words[i]);
			foreach (Match item in matchCollection)
			{
				words[i] = "*****";
			}
			matchCollection = mailRegex.Matches(words[i]);
			foreach (Match item2 in matchCollection)
			{
				words[i] = "*****";
			}
			censored += words[i];
			if (i < words.Length - 1)
			{
				censored += " ";
			}
		}
		text = censored;
	}

	/// <summary>
	/// Each banned entry is lowercased on every call, but the word is not, so callers pass
	/// lowercased text.
	/// </summary>
	public bool IsBanned(string word)
	{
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
