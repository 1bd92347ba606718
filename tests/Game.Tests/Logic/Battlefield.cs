// A battle's scene as the game sets one up, for the logic tests: a fresh stand-in with the GameplayManager, the init
// data and the quad tree, one player, and entities made the way EntityFactory makes them (PreInitialize, then
// PostInitialize enters the quad tree).
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.InitData;
using Core.Settings;
using QTree;
using UnityEngine;

namespace Game.Tests.Logic
{
	internal sealed class Battlefield
	{
		public readonly Player Player;

		public Battlefield()
		{
			StandIn.Reset();
			Entity.ResetEntityIdentificator();
			new GameObject("gameplay").AddComponent<GameplayManager>();
			new GameObject("init data").AddComponent<InitDataManager>();
			new GameObject("quad tree").AddComponent<QuadTreeSystem>();
			Player = new GameObject("defender").AddComponent<PlayerDefender>();
		}

		public T Spawn<T>(EntityInitData data, float x = 0f, float z = 0f) where T : Entity
		{
			data.life = data.life.Count > 0 ? data.life : new List<float> { 100f };
			data.entityCategories = data.entityCategories ?? new List<EntityCategory>();
			T entity = new GameObject(data.packageName).AddComponent<T>();
			entity.transform.position = new Vector3(x, 0f, z);
			entity.PreInitialize(data, new EntitySettings(data.entityCodeName) { player = Player });
			entity.PostInitialize(null);
			return entity;
		}

		public Entity Spawn(string name, float x, float z, params EntityCategory[] categories)
		{
			return Spawn<Entity>(new EntityInitData { entityCodeName = name, packageName = name, entityCategories = categories.ToList() }, x, z);
		}
	}
}
