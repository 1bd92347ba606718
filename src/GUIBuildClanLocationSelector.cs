/*
 * Shows a list of clan location types, one element per ClanLocationType name, and reports the one
 * the user clicks. Init builds the elements once from the enum names. Show stores the callback and
 * shows or hides the element whose name matches ClanLocationType.All. A click passes the chosen
 * type to that callback and then hides the panel. Init must run before Show, because Show searches
 * locationTypes.
 */
using Core.Enums;
using Core.InitData;
using System;
using System.Collections.Generic;
using System.Linq;
using UIPro;
using UnityEngine;

public class GUIBuildClanLocationSelector : MonoBehaviour
{
    [SerializeField]
    RectTransform elementsParent;

    string[] names;

    bool isInit;

    List<GUIClanLocation> locationTypes;

    Action<ClanLocationType> onSelectedCallback;

    public void Init()
    {
        // Guard so that a repeated Init does not create a second set of elements.
        if (isInit)
            return;

        names = Enum.GetNames(typeof(ClanLocationType));
        FillContainer(names.Length);
        isInit = true;
    }

    public void Show(Action<ClanLocationType> callback, bool includeAllOption)
    {
        onSelectedCallback = callback;
        // Matches by the enum's name string. If no element has that TypeName, the toggle is
        // skipped.
        var all = locationTypes.FirstOrDefault(l => l.TypeName == ClanLocationType.All.ToString());
        if (all != null)
        {
            all.gameObject.SetActive(includeAllOption);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void FillContainer(int count)
    {
        locationTypes = new List<GUIClanLocation>(count);

        GameObject template = Singleton<GUIBuild>.instance.AssetList.GetPrefab("ClanLocation");

        // Loops over names, so count only sets the list's starting capacity.
        for (int i = 0; i < names.Length; i++)
        {
            GameObject instance = AssetPool.LoadPrefabInstanceForGUI(template, AssetType.ClanLocation, Vector3.zero, Quaternion.identity, elementsParent);

            GUIClanLocation item = instance.GetComponent<GUIClanLocation>();

            item.Init(names[i], OnElementClick);
            locationTypes.Add(item);
        }
    }

    private void OnElementClick(ClanLocationType element)
    {
        if (onSelectedCallback != null)
        {
            onSelectedCallback(element);
        }

        // Hides even when no callback is set, so a click always closes the selector.
        Hide();
    }
}
