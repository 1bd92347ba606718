/// <summary>
/// Which AI decision graph an analytic log belongs to; NoGraph logs only a summary. The default
/// value is the movement graph, which MoverAIController's unset graph target stands for (mended:
/// NoGraph came first and made every mover's movement decision log an error).
/// </summary>
public enum GraphTarget
{
	UpdateMovementReact,
	UpdateTargetReact,
	NoGraph
}
