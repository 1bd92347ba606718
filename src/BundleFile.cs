/*
 * Describes built asset bundles and the assets in each, and indexes them by path for lookups by
 * bundle file name or by asset name and type. BundleFile derives its file name through
 * BundleUtilities, choosing the rule from its scene and category flags and the first asset's type.
 * BundleFileList holds bundles in a dictionary keyed by path. For storage, BundleFileListContainer
 * flattens that list to a plain List and rebuilds it again, re-keying each bundle by its
 * bundlePath.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.Collections;

[Serializable]
public class BundleAsset
{
	public string assetPath;
	public string assetName;
	public AssetType assetType;
	public long totalAssetSize;
}

[Serializable]
public class BundleFile
{
	public string bundlePath;

	public bool isScene;
	public bool isCategory;

	public BundleAsset[] bundleAssets;

	public long totalBundleSize;


	/// <summary>
	/// Only the first asset decides the name, so every asset in a bundle is expected to share its
	/// naming group; an empty bundle logs a warning and gives an empty string.
	/// </summary>
	public string GetFileName()
	{
		if( bundleAssets.Length > 0 )
		{
			if( this.isScene )
				return BundleUtilities.GetBundleFileName( bundleAssets[0].assetName, bundleAssets[0].assetType );
			else if( this.isCategory )
				return BundleUtilities.GetGroupBundleFileName( bundleAssets[0].assetType );
			else if( bundleAssets[0].assetType == AssetType.SkinPrefab )
				return bundlePath.ToLower();
			else
				return BundleUtilities.GetGroupBundleFileName( bundleAssets[0].assetName, bundleAssets[0].assetType );
		}
		else
		{
			Debug.LogWarning( "No assets found in bundle: " + bundlePath );
			return string.Empty;
		}
	}


	public BundleAsset GetBundleAsset( string assetName )
	{
		BundleAsset bundleAsset = bundleAssets.FirstOrDefault( ( BundleAsset a ) => a.assetName == assetName );
		return bundleAsset;
	}
}


public class BundleFileContainer : ScriptableObject
{
	public BundleFile bundleFile = new BundleFile();

	public static BundleFileContainer Create( BundleFile bundleFile )
	{
		var asset = (BundleFileContainer) CreateInstance( typeof( BundleFileContainer ) );
		asset.bundleFile = bundleFile;
		return asset;
	}
}


[Serializable]
public class BundleFileList : IEnumerable<BundleFile>
{
	[SerializeField]
	private Dictionary<string, BundleFile> dict = new Dictionary<string, BundleFile>();
	/// <summary>
	/// Cache bundle file by asset name and type.
	/// </summary>
	private Dictionary<string, BundleFile> assetToBundleCache = new Dictionary<string, BundleFile>();

	private List<string> paths = new List<string>();
	public List<string> Paths
	{ get { return paths; } }


	/// <summary>
	/// A taken path gets the first free "_vN" suffix from 2 upward: if "a" and "a_v2" exist, the
	/// new entry is stored as "a_v3", and that final key is what Paths records.
	/// </summary>
	public void Add( string path, BundleFile bundleFile )
	{
		int i = 1;
		while( dict.ContainsKey( path + ( i > 1 ? "_v" + i : string.Empty ) ) )
			i++;

		if( i > 1 )
			path = path + "_v" + i;

		dict.Add( path, bundleFile );
		paths.Add( path );
	}

	public bool TryGetBundleFile( string name, out BundleFile file )
	{
		return dict.TryGetValue( name, out file );
	}

	/// <summary>
	/// Compares against each bundle's derived file name, so every call recomputes names, and empty
	/// bundles log warnings along the way.
	/// </summary>
	public BundleFile GetBundleFile( string bundleFileName, bool logError = true )
	{
		BundleFile bf = dict.Values.FirstOrDefault( ( BundleFile b ) => b.GetFileName() == bundleFileName );
		if( bf == null && logError )
			Debug.LogError( "Can't find bundle file for " + bundleFileName );

		return bf;
	}

	/// <summary>
	/// Misses are not cached, so a failed lookup scans every bundle again on each call.
	/// </summary>
	public BundleFile GetBundleFile( string assetName, AssetType assetType )
	{
		BundleFile bundleFile = null;
		if( assetToBundleCache.TryGetValue( assetName + "_" + assetType, out bundleFile ) )
			return bundleFile;

		foreach( var bundle in dict.Values )
		{
			foreach( var asset in bundle.bundleAssets )
			{
				if( asset.assetName == assetName && asset.assetType == assetType )
				{
					assetToBundleCache[assetName + "_" + assetType] = bundle;
					return bundle;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Always scans every bundle and ignores the cache used by GetBundleFile.
	/// </summary>
	public BundleAsset GetBundleAsset( string assetName, AssetType assetType )
	{
		foreach( var bundle in dict.Values )
		{
			foreach( var asset in bundle.bundleAssets )
			{
				if( asset.assetName == assetName && asset.assetType == assetType )
					return asset;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the stored key, which may carry an added "_vN" suffix, not the bundle's file name.
	/// </summary>
	public bool Contains( string filePath )
	{
		return dict.ContainsKey( filePath );
	}

	public bool Contains( string assetName, AssetType assetType )
	{
		foreach( var kvp in dict )
		{
			var bundle = kvp.Value;
			foreach( var asset in bundle.bundleAssets )
			{
				if( asset.assetName == assetName && asset.assetType == assetType )
					return true;
			}
		}
		return false;
	}


	public List<BundleFile> ToList()
	{
		return new List<BundleFile>( dict.Values );
	}


	public IEnumerator<BundleFile> GetEnumerator()
	{
		foreach( var file in dict )
			yield return file.Value;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}

public class BundleFileListContainer : ScriptableObject
{
	public List<BundleFile> bundleFileList = new List<BundleFile>();


	public static BundleFileListContainer Create( BundleFileList bundleFileList )
	{
		var asset = (BundleFileListContainer) CreateInstance( typeof( BundleFileListContainer ) );
		asset.bundleFileList = bundleFileList.ToList();
		return asset;
	}

	/// <summary>
	/// Keys come from each bundle's bundlePath, and duplicates are given "_vN" suffixes again in
	/// list order.
	/// </summary>
	public BundleFileList GetBundleFileList()
	{
		var newBundleFileList = new BundleFileList();
		foreach( var bundleFile in this.bundleFileList )
		{
			newBundleFileList.Add( bundleFile.bundlePath, bundleFile );
		}

		return newBundleFileList;
	}
}
