/*
 * Builds lowercase asset bundle file names from an asset's name and type, or from the folder of
 * the type's first asset path, and maps the running platform to a bundle platform folder name.
 * Each result is the lowercased type name, joined with "_" to a group or name part.
 */
using UnityEngine;

namespace AssetBundles
{
	public class BundleUtilities
	{
		public const string AssetSourcePath = "Resources";
		public const string AssetBundlesOutputPath = "AssetBundles";


		public static string GetPlatformName()
		{
			return GetPlatformForAssetBundles( Application.platform );
		}


		/// <summary>
		/// Strips the type's marker word from scene names, so "ForestMap" with MapScene gives
		/// "mapscene_forest".
		/// </summary>
		public static string GetBundleFileName( string name, AssetType type )
		{
			var fileName = type.ToString();

			if( type == AssetType.MapScene )
				name = name.Replace( "Map", string.Empty );
			else if( type == AssetType.GUIScene )
				name = name.Replace( "GUI", string.Empty );

			return ( fileName + "_" + name ).ToLower();
		}

		/// <summary>
		/// The group is the text before the first "_"; for MapScenePrefab, text from the first
		/// "Map" onward is cut first, so "Forest_Map_Tree" gives "mapsceneprefab_forest".
		/// </summary>
		public static string GetGroupBundleFileName( string name, AssetType type )
		{
			if( type == AssetType.MapScenePrefab )
			{
				name = name.Split( new []{ "Map" }, System.StringSplitOptions.None )[0];
			}

			var category = type.ToString().ToLower();
			var substrings = name.Split( new char[]{'_'} );

			var group = substrings[0].ToLower();

			return category + "_" + group;
		}

		/// <summary>
		/// Takes the last folder of the first asset path, ignoring a trailing slash, so
		/// "Assets/Props/" gives group "props"; the group is omitted when it equals the type name.
		/// </summary>
		public static string GetGroupBundleFileName( AssetType type )
		{
			var path = AssetPath.GetAssetPaths( type, false )[0];
			var category = type.ToString().ToLower();

			var substrings = path.Split( new char[]{'/'} );
			var group = string.Empty;
			if( path.EndsWith( "/" ) )
				group = substrings[ substrings.Length - 2 ].ToLower();
			else
				group = substrings[ substrings.Length - 1 ].ToLower();


			if( group == category )
				return category;
			else
				return category + "_" + group;
		}


		static string GetPlatformForAssetBundles( RuntimePlatform platform )
		{
			switch( platform )
			{
			case RuntimePlatform.Android:
				return "Android";
			case RuntimePlatform.IPhonePlayer:
				return "iOS";
			case RuntimePlatform.WebGLPlayer:
				return "WebGL";
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return "WebPlayer";
			case RuntimePlatform.WindowsPlayer:
				return "Windows";
			case RuntimePlatform.OSXPlayer:
				return "OSX";
			// Unlisted platforms yield null, which GetPlatformName passes on to its callers.
			default:
				return null;
			}
		}
	}
}
