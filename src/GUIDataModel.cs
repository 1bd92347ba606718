/// <summary>
/// Base of the data objects handed to a GUIViewModel (or a ProListElement) through Prepare. A data
/// model only carries the data a view shows; the view model reads it and raises the property
/// changes.
/// </summary>
public abstract class GUIDataModel
{
}
