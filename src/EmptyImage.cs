/*
 * UI graphic that draws no vertices and ignores dirty-marking requests.
 */
using UnityEngine.UI;


public class EmptyImage : Graphic
{
	public override void SetMaterialDirty() { }
	public override void SetVerticesDirty() { }
	protected override void OnPopulateMesh(VertexHelper vh)
	{
		vh.Clear();
	}
}
