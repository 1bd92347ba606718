/// <summary>
/// The life cycle shared by GUI view models and pooled list entries: Init once with the owning view
/// model, Prepare with a data model, UpdateView to show it, Dispose to release it.
/// </summary>
public interface IGUIViewModel
{
	void Init(GUIViewModel parent);

	void Prepare(GUIDataModel dataModel);

	void UpdateView();

	void Dispose();
}
