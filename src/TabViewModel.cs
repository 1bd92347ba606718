/// <summary>
/// Type defaults to 0, which TabsController treats as the initially selected panel. Showing a tab
/// refreshes its view.
/// </summary>
public class TabViewModel : GUIViewModel
{
    public virtual int Type { get; set; }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }
}
