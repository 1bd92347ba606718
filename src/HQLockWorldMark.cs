using UnityEngine;

/// <summary>
/// Marks the place in the world, on the build limit line, where the base's build area ends until
/// the headquarters is upgraded; the map settings create and show it in build mode.
/// </summary>
public class HQLockWorldMark : MonoBehaviour
{
}
