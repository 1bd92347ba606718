// The profanity filter that nicknames and chat messages pass through, with its banned words loaded the way
// the game loads them: Resources "Localization/banned_words/banned_words", one "id,word" or "id;word" a line.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Chat
{
	[Collection("Unity stand-in")]
	public class ProfanityFilterTests : IDisposable
	{
		/// <summary>
		/// A uniquely named temp folder for each test instance, deleted in Dispose.
		/// </summary>
		readonly string resources = Path.Combine(Path.GetTempPath(), "profanity-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The resources folder as it was before the test, put back in Dispose since StandIn's
		/// state is static and shared.
		/// </summary>
		readonly string savedResources = StandIn.ResourcesFolder;
		readonly ProfanityFilter filter;

		public ProfanityFilterTests()
		{
			StandIn.Reset();
			string folder = Path.Combine(resources, "Localization", "banned_words");
			Directory.CreateDirectory(folder);
			// One line per separator, comma and semicolon, with CRLF and LF endings and a
			// capitalised word, so each form of the file is read.
			File.WriteAllText(Path.Combine(folder, "banned_words.txt"), "1,darn\r\n2;Heck\n");
			StandIn.ResourcesFolder = resources;
			// Made only after the resources folder points at the file above, so the words it loads
			// are these two.
			filter = new GameObject("profanity").AddComponent<ProfanityFilter>();
		}

		public void Dispose()
		{
			StandIn.Reset();
			StandIn.ResourcesFolder = savedResources;
			Directory.Delete(resources, true);
		}

		[Fact]
		public void BannedWordsAreFoundInAnyCaseAndInsideLongerWords()
		{
			Assert.True(filter.ContainsBannedWord("what the DARN"));
			// Matching is by substring: heck inside heckler counts.
			Assert.True(filter.ContainsBannedWord("oh heckler"));
			Assert.False(filter.ContainsBannedWord("have a nice day"));
		}

		[Fact]
		public void CensoringReplacesWholeWordsEvenWithPunctuationAndCountsTheHits()
		{
			string text = "well heck! darn,  fine";
			int hits;

			Assert.True(filter.CensoreBannedWords(ref text, out hits));
			// Censoring, unlike matching, swaps the whole token, punctuation included, and keeps
			// the double space.
			Assert.Equal("well ***** *****  fine", text);
			Assert.Equal(2, hits);
			string clean = "all fine";
			Assert.False(filter.CensoreBannedWords(ref clean, out hits));
			Assert.Equal(0, hits);
		}

		[Fact]
		public void AddressesAndMailsAreCensoredAndOtherWordsKept()
		{
			string text = "see www.example.com or http://x.io and mail a.b@mail.com now";

			filter.CensoreURL(ref text);

			// Each address, whatever its length, becomes the same five asterisks.
			Assert.Equal("see ***** or ***** and mail ***** now", text);
		}
	}
}
