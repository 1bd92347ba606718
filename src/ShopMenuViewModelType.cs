/*
 * Shop menu view model kinds: the category list or the item list.
 */
using UnityEngine;


public enum ShopMenuViewModelType
{
    Categories,
    Items
}
