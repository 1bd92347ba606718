// The base's build grid: MapGrid's cells over the map, which ones may be built on, and a 2x2 buildable taking,
// moving off and freeing its footprint (BuildableEnvironment.CalculateUsedSlotsAtGrid).
using System;
using System.Linq;
using Core.Enums;
using Core.InitData;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class MapGridTests : IDisposable
	{
		readonly MapGrid grid;

		public MapGridTests()
		{
			StandIn.Reset();
			MapSettings map = new GameObject("map").AddComponent<MapSettings>();
			map.mapLeftBot = Vector2.zero;
			// A 20 by 20 map whose build area is the whole square.
			map.mapSize = new Vector2(20f, 20f);
			map.buildArea = new[] { new Vector3(0f, 0f, 0f), new Vector3(20f, 0f, 0f), new Vector3(20f, 0f, 20f), new Vector3(0f, 0f, 20f) };
			map.buildMapFrame = new GameObject("frame");
			map.buildMapFrame.AddComponent<MeshRenderer>().material = new Material((Shader)null);
			map.BuildLimitDistance = 15f;
			grid = new GameObject("grid").AddComponent<MapGrid>();
			grid.gridType = MapGridType.Quad;
			// 20 / 5 gives 4 cells per side.
			grid.fieldSize = 5f;
			grid.GenerateFields();
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		[Fact]
		public void CellsCoverTheMapAndOnlyThoseInsideTheBuildLimitAreFree()
		{
			Assert.Equal(new Vector2(4f, 4f), grid.GetMapSizeInFields());
			// Cell centre: 1 * 5 + 2.5 = 7.5 on x and 2 * 5 + 2.5 = 12.5 on z.
			Assert.Equal(new Vector3(7.5f, 0f, 12.5f), grid.FieldCoordinatesToPos(new Vector2Int(1, 2)));
			// 8 / 5 and 13 / 5 round down to cell (1, 2); y is ignored.
			Assert.Equal(new Vector2(1f, 2f), grid.FindClosestField(new Vector3(8f, 3f, 13f)));
			Assert.True(grid.IsFieldFree(2, 3));
			// (3, 0) lies in the build area, but the test expects it to be taken, outside the
			// build limit.
			Assert.False(grid.IsFieldFree(3, 0));
		}

		[Fact]
		public void ATwoByTwoBuildableTakesItsRowParityFootprintAndMovingFreesTheOldCells()
		{
			Growable rock = new GameObject("rock").AddComponent<Growable>();
			rock.Init(new GrowableInitData { codeName = "rock", xGridSize = 2, yGridSize = 2 }, null);
			// On odd row 1 the footprint is the anchor, the cell to its right, and the cells above
			// and below that right-hand cell; on even row 2 the cells above and below stay in the
			// anchor's column.
			Vector2Int[] odd = { new Vector2Int(1, 1), new Vector2Int(2, 1), new Vector2Int(2, 2), new Vector2Int(2, 0) };
			Vector2Int[] even = { new Vector2Int(0, 2), new Vector2Int(1, 2), new Vector2Int(0, 3), new Vector2Int(0, 1) };

			Assert.Equal(odd, BuildableEnvironment.CalculateUsedSlotsAtGrid(new Vector2Int(1, 1), 2, 2).ToArray());
			Assert.Equal(even, BuildableEnvironment.CalculateUsedSlotsAtGrid(new Vector2Int(0, 2), 2, 2).ToArray());
			rock.PlaceBuildingAtGrid(new Vector2Int(1, 1));
			// Placing writes the rock into each of its four Fields entries and registers it.
			Assert.All(odd, c => Assert.Same(rock, grid.Fields[c.x][c.y]));
			Assert.Contains(rock, grid.RegisteredElements);

			// Placing again moves the rock: the new cells are taken and the old odd-row cells are
			// freed.
			rock.PlaceBuildingAtGrid(new Vector2Int(0, 2));
			Assert.All(even, c => Assert.Same(rock, grid.Fields[c.x][c.y]));
			Assert.All(odd, c => Assert.True(grid.IsFieldFree(c)));
			// Freeing clears the cells the rock took last.
			rock.FreeGridFromMe();
			Assert.All(even, c => Assert.True(grid.IsFieldFree(c)));
		}
	}
}
