/*
 * Keeps a menu's shop entries in an observable list and disposes them, so each entry drops its
 * product-update subscription.
 */
using Foundation.Databinding;

public class GUIBuildShopItems : ShopMenuViewModel
{
    public ObservableCollection<GUIBuildShopItem> Items = new ObservableCollection<GUIBuildShopItem>();

    public override void Show()
    {
        base.Show();

        // After the base Show runs, every earlier entry is disposed and removed, so each Show
        // starts with an empty list.
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].Dispose();
        }
        Items.Clear();
    }

    protected override void OnDestroy()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].Dispose();
        }

        base.OnDestroy();
    }
}
