/// <summary>
/// Type defaults to 0, which TabsController treats as the initially selected panel.
/// </summary>
public class TabViewModel : GUIViewModel
{
    public virtual int Type { get; set; }
}
