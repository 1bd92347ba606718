using System;
using System.Collections.Generic;
using Core.InGameModels;
using React;

/// <summary>
/// Gives each battle entity the behaviour tree its Reactor runs, and the AI component whose
/// actions the tree calls (added to the entity when it has none). Towers pick targets and cast;
/// units also move; heroes, bosses and dragons use their own AI. Traps and plain entities get an
/// empty tree: their controllers do all they do.
/// </summary>
public class AIManager : PersistentSingleton<AIManager>
{
	private const string UpdateCastTarget = "UpdateCastTarget";
	private const string UpdateAttackTarget = "UpdateAttackTarget";
	private const string UpdateMovement = "UpdateMovement";
	private const string UpdateAction = "UpdateAction";
	private const string BossStateUpdate = "BossStateUpdate";

	public Reactable GetReactable(Entity entity)
	{
		Type aiType;
		List<string> actions = new List<string>();

		if (entity is Boss && !entity.IsDragon)
		{
			aiType = typeof(BossAIController);
			actions.Add(BossStateUpdate);
			actions.Add(UpdateCastTarget);
			actions.Add(UpdateAttackTarget);
			actions.Add(UpdateMovement);
		}
		else if (entity is Hero)
		{
			aiType = typeof(HeroAIController);
			actions.Add(UpdateAction);
			actions.Add(UpdateCastTarget);
			actions.Add(UpdateAttackTarget);
			actions.Add(UpdateMovement);
		}
		else if (entity.IsDragon)
		{
			aiType = typeof(DragonAIController);
			actions.Add(UpdateCastTarget);
			actions.Add(UpdateAttackTarget);
			actions.Add(UpdateMovement);
		}
		else if (entity is Mover)
		{
			aiType = typeof(MoverAIController);
			actions.Add(UpdateCastTarget);
			actions.Add(UpdateAttackTarget);
			actions.Add(UpdateMovement);
		}
		else if (entity is Attacker && !entity.IsTrap)
		{
			aiType = typeof(AttackerAIController);
			actions.Add(UpdateCastTarget);
			actions.Add(UpdateAttackTarget);
		}
		else
		{
			aiType = typeof(EntityAIController);
		}

		Reactable reactable = new Reactable();
		if (entity.GetComponent<EntityAIController>() == null)
		{
			reactable.Behaviours.Add(aiType);
		}
		if (actions.Count > 0)
		{
			Sequence root = new Sequence();
			foreach (string action in actions)
			{
				root.Children.Add(new ActionNode(action));
			}
			reactable.Root = root;
		}
		return reactable;
	}
}
