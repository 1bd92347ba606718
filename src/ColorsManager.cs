/*
 * Exposes a color set in the inspector through the static Brown accessor on the singleton
 * instance.
 */
using UnityEngine;

public class ColorsManager : PersistentSingleton<ColorsManager>
{
    [SerializeField]
    private Color brown;

    public static Color Brown { get { return instance.brown; } }
}
