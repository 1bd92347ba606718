/// <summary>
/// Which AI decision graph an analytic log belongs to; NoGraph logs only a summary.
/// </summary>
public enum GraphTarget
{
	NoGraph,
	UpdateMovementReact,
	UpdateTargetReact
}
