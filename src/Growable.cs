using Core.Enums;
using Core.InitData;
using UnityEngine;

/// <summary>
/// An obstacle grown on the base (a tree, a rock...) that fills grid cells until the player pays
/// to remove it. GrowableSpawnManager creates and removes them.
/// </summary>
public class Growable : BuildableEnvironment
{
	public override BuildableEnvironmentType BuildingType
	{
		get { return BuildableEnvironmentType.Growable; }
	}

	public override MapGridFieldType GridFieldType
	{
		get { return MapGridFieldType.Growable; }
	}

	public GrowableInitData GrowableInitData { get; private set; }

	public BuildableEnvironmentSkin Skin { get; private set; }

	/// <summary>
	/// Ground position (world X and Z) the growable was stored with in the defend settings.
	/// </summary>
	public Vector2 SavedPosition2D { get; set; }

	public override void Init(BuildableEnvironmentInitData initData, BuildEnvironmentDynamicData dynamicData)
	{
		base.Init(initData, dynamicData);
		GrowableInitData = initData as GrowableInitData;
	}

	/// <summary>
	/// Puts the skin under the growable, replacing the one it had.
	/// </summary>
	public void SetSkin(BuildableEnvironmentSkin skin)
	{
		if (Skin != null && Skin != skin)
		{
			Destroy(Skin.gameObject);
		}
		Skin = skin;
		if (skin != null)
		{
			skin.transform.SetParent(Trans, false);
			skin.transform.localPosition = Vector3.zero;
			skin.transform.localRotation = Quaternion.identity;
		}
	}
}
