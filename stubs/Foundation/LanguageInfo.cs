// Stand-in for the Foundation library for Unity's localization (namespace Foundation): LanguageInfo, a language the
// game has texts for: its Name (also the folder of its localization files), its Abbreviation and the game's Language
// value. All lists the languages whose texts the game ships (src/data/web/.../localization/<Name>): English only.
namespace Foundation
{
	public class LanguageInfo
	{
		public static readonly LanguageInfo English = new LanguageInfo("English", "en", global::Language.English);

		public static readonly LanguageInfo[] All = { English };

		public LanguageInfo(string name, string abbreviation, global::Language language)
		{
			Name = name;
			Abbreviation = abbreviation;
			Language = language;
		}

		public string Name { get; private set; }

		public string Abbreviation { get; private set; }

		public global::Language Language { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
