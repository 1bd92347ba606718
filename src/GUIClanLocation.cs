/*
 * Labels a clan location and, on click, parses the stored name into a ClanLocationType for the
 * callback supplied by Init.
 */
using System;
using Core.Enums;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIClanLocation : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI locationName;

    private string elementName;

    private Action<ClanLocationType> onClickCallback;

    public string TypeName
    {
        get
        {
            return elementName;
        }
    }

    public void Init(string name, Action<ClanLocationType> callback)
    {
        elementName = name;

        // Only the label swaps underscores for spaces, so a_b shows as "a b" while elementName
        // keeps the raw form needed for parsing.
        locationName.text = elementName.Replace('_', ' ');
        onClickCallback = callback;
        GetComponent<InteractableElement>().eventPointerClick += OnClick;
    }

    public void OnClick(PointerEventData eventData, bool isMainPointer)
    {
        // Enum.Parse throws if the stored name matches no ClanLocationType member.
        ClanLocationType clanLocationType = (ClanLocationType)Enum.Parse(typeof(ClanLocationType), elementName);

        onClickCallback?.Invoke(clanLocationType);
    }
}
