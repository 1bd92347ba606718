/*
 * Holds lists of prefabs, sprites and textures assigned in the Inspector and returns them by
 * object name. Each getter first calls CleanList, which strips duplicates and nulls from all three
 * lists. On its first call only, each getter then builds a name-keyed dictionary from its own list
 * and caches it. After that, lookups read only the cached dictionary, so list changes made later
 * are not seen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AssetList : MonoBehaviour
{
    public List<GameObject> prefabs;
    public List<Sprite> textures;
    public List<Texture> realTextures;

    /// <summary>
    /// Stays null until the first GetPrefab call; the dictionary is built only while this is null.
    /// </summary>
    Dictionary<string, GameObject> prefabDict;
    Dictionary<string, Sprite> textureDict;
    Dictionary<string, Texture> realTextureDict;

    public GameObject GetPrefab (string name)
    {
        CleanList();

        if (prefabDict == null)
        {
            prefabDict = new Dictionary<string, GameObject>();
            foreach (GameObject item in prefabs)
            {
                // A repeated name overwrites the earlier entry, as in the sprite and texture
                // lookups, so the last one wins.
                prefabDict[item.name] = item;
            }
        }

        // A missing name logs an error and returns null rather than throwing, so callers must
        // check the result.
        if (!prefabDict.ContainsKey(name))
        {
            Debug.LogError("No prefab found with name: " + name);
            return null;
        }

        return prefabDict[name];
    }

    /// <summary>
    /// The type argument is never read; this overload gives exactly the result of GetSprite(name).
    /// </summary>
    public Sprite GetSprite (string name, AssetType type)
    {
        return this.GetSprite(name);
    }

    public Sprite GetSprite (string name)
    {
        CleanList();

        if (textureDict == null)
        {
            textureDict = new Dictionary<string, Sprite>();

            foreach (Sprite item in textures)
            {
                textureDict[item.name] = item;
            }
        }

        if (!textureDict.ContainsKey(name))
        {
            Debug.LogError("No sprite found with name: " + name);
            return null;
        }

        return textureDict[name];
    }

    public Texture GetTexture (string name)
    {
        CleanList();

        if (realTextureDict == null)
        {
            realTextureDict = new Dictionary<string, Texture>();
            foreach (Texture item in realTextures)
            {
                realTextureDict[item.name] = item;
            }
        }

        if (!realTextureDict.ContainsKey(name))
        {
            Debug.LogError("No texture found with name: " + name);
            return null;
        }

        return realTextureDict[name];
    }

    public void CleanList ()
    {
        // Distinct runs before the null filter, so at most one null gets through it, and Where
        // then removes that one as well; each step replaces the list with a new one.
        textures = textures.Distinct().ToList();
        textures = textures.Where(item => item != null).ToList();

        prefabs = prefabs.Distinct().ToList();
        prefabs = prefabs.Where(item => item != null).ToList();

        realTextures = realTextures.Distinct().ToList();
        realTextures = realTextures.Where(item => item != null).ToList();
    }
}
