/*
 * Holds an asset key and preload type; an empty name marks the entry as covering a whole asset
 * type category.
 */
using UnityEngine;

public class AssetPreloadData
{
	public AssetKey assetKey;
	public bool isCategory;
	public BundlePreloadType preloadType;
	
	public AssetPreloadData(AssetType assetType, BundlePreloadType preloadType){
		this.assetKey = new AssetKey(string.Empty, assetType);
		this.isCategory = true;
		this.preloadType = preloadType;
	}
	
	public AssetPreloadData (AssetKey assetKey, BundlePreloadType preloadType){
		this.assetKey = assetKey;
		// A non-empty name leaves isCategory at its default of false.
		if(assetKey.Name.IsNullOrEmpty()) {
			this.isCategory = true;
		}
		this.preloadType = preloadType;
	}
}
