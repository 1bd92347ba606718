/*
 * Exposes the inspector-chosen shop menu type as the integer Type key.
 */
using System;
using UnityEngine;

public class ShopMenuViewModel : MenuViewModel {

    public ShopMenuViewModelType MenuType;

    public override int Type {
        get
        {
            return (int) MenuType;
        }
    }
}
