/// <summary>
/// A corner of a mover's path that lies on an off-mesh link: the index of the corner and the
/// emitter of the link at it.
/// </summary>
public class OffMeshLinkInfo
{
	public int cornerIndex;
	public OffMeshLinkEmitter omEmitter;
}
