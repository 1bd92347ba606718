using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Subtitles of a video, read from a text resource in the SubRip form (number, "start --> end"
/// with times as hh:mm:ss,mmm, text lines, blank line).
/// </summary>
public class SubtitleController : MonoBehaviour
{
	public class Subtitle
	{
		public float start;
		public float end;
		public string text;
	}

	private readonly List<Subtitle> subtitles = new List<Subtitle>();

	public List<Subtitle> Subtitles
	{
		get { return subtitles; }
	}

	/// <summary>
	/// Replaces the subtitles with those of the resource; a missing resource leaves none.
	/// </summary>
	public void loadSubtitles(string resourceName)
	{
		subtitles.Clear();

		TextAsset asset = Resources.Load<TextAsset>(resourceName);
		if (asset == null)
		{
			Debug.LogWarning("Subtitles not found: " + resourceName);
			return;
		}

		string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
		Subtitle current = null;
		foreach (string rawLine in lines)
		{
			string line = rawLine.Trim();
			if (line.Length == 0)
			{
				current = null;
				continue;
			}

			int arrow = line.IndexOf("-->", StringComparison.Ordinal);
			if (arrow >= 0)
			{
				current = new Subtitle
				{
					start = ParseTime(line.Substring(0, arrow)),
					end = ParseTime(line.Substring(arrow + 3)),
					text = string.Empty
				};
				subtitles.Add(current);
				continue;
			}

			if (current != null)
			{
				current.text = current.text.Length == 0 ? line : current.text + "\n" + line;
			}
		}
	}

	private static float ParseTime(string time)
	{
		TimeSpan span;
		if (TimeSpan.TryParseExact(time.Trim().Replace(',', '.'), @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture, out span))
		{
			return (float)span.TotalSeconds;
		}
		return 0f;
	}
}
