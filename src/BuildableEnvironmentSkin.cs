using UnityEngine;

/// <summary>
/// The visual part of a growable or decoration (a skin prefab), loaded by AssetPool as a skin and
/// put under the growable.
/// </summary>
public class BuildableEnvironmentSkin : MonoBehaviour
{
}
