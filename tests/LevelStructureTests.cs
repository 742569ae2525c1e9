/*
 * Checks that Floor.Create builds a floor's child layers in a fixed order and links the grid to
 * the managers on "Main". It also checks that loading the example level links the player, items,
 * door, grid, camera and cupboard to their floor, board, grid and managers. The last test checks
 * that the GridPainter's gizmos draw one line per grid boundary and one cube per cell, coloured by
 * each cell's value.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelStructureTests : TestLevel
{
	[Fact]
	public void FloorCreateBuildsTheStandardLayersWithTheGridOnTheTileMap()
	{
		// DynamicSave and InputScheduler are added to "Main" before Floor.Create runs, and the
		// grid is later expected to hold these very instances.
		GameObject main = new GameObject("Main");
		DynamicSave save = main.AddComponent<DynamicSave>();
		InputScheduler scheduler = main.AddComponent<InputScheduler>();
		Board board = new GameObject("Board").AddComponent<Board>();

		Floor floor = Floor.Create(board);

		// Names are read in sibling order, so the assertion fails on a missing layer, an extra
		// layer or a reordered layer.
		string[] layers = Enumerable.Range(0, floor.transform.childCount).Select(i => floor.transform.GetChild(i).name).ToArray();
		Assert.Equal(new[] { "Tilemap", "StaticDecor", "UpperItemBatcher", "Colliders", "Triggers", "AnimatedSprites", "InteractiveObjectGroup",
			"PlayerLayer", "GroundLayer", "CameraZoneGroup", "Roof", "NavPoints" }, layers);
		Grid grid = floor.transform.Find("Tilemap").GetComponent<Grid>();
		// The grid must point at the tk2dTileMap on its own Tilemap child, and that map must
		// already be built when Create returns.
		Assert.Same(floor.transform.Find("Tilemap").GetComponent<tk2dTileMap>(), grid.m_TileMap);
		Assert.True(grid.m_TileMap.built);
		Assert.Same(save, grid.m_DynamicSave);
		Assert.Same(scheduler, grid.m_InputScheduler);
		Assert.NotNull(floor.transform.Find("StaticDecor").GetComponent<tk2dStaticSpriteBatcher>());
		Assert.NotNull(floor.transform.Find("CameraZoneGroup").GetComponent<CameraZoneGroup>());
		Assert.True(floor.transform.Find("Roof").gameObject.isStatic);
	}

	[Fact]
	public void RepairLevelLinksEveryPartToItsFloorGridAndTheManagersOnMain()
	{
		// LoadLevel registers and loads the example level, then runs it for 0.1 seconds.
		Floor floor = LoadLevel();
		GameObject main = GameObject.Find("Main");
		Grid grid = floor.GetComponentInChildren<Grid>();
		MovingObject perso = Perso;

		Assert.Same(floor, perso.m_CurrentFloor);
		Assert.Same(grid, perso.m_Grid);
		Assert.Same(perso.GetComponent<Item>(), perso.m_Item);
		Assert.Same(main.GetComponent<DynamicSave>(), perso.m_DynamicSave);
		Assert.Same(main.GetComponent<TimeManager>(), perso.m_TimeManager);
		Assert.Same(main.GetComponent<IconLoader>(), perso.m_IconLoader);
		// The example has only one floor, so every Item, including those on Perso, the door and
		// the grid cursor, must share that floor, the single Board and its grid.
		foreach (Item item in (Item[])Object.FindObjectsOfType(typeof(Item)))
		{
			Assert.Same(floor, item.m_Floor);
			Assert.Same(GameObject.Find("Board").GetComponent<Board>(), item.m_Board);
			Assert.Same(grid, item.m_Grid);
		}
		InteractiveObject door = Find<InteractiveObject>("Door");
		Assert.Same(floor, door.m_Floor);
		Assert.Same(door.GetComponent<Item>(), door.m_Item);
		Assert.Same(grid.m_Cursor.GetComponent<Item>(), grid.m_CursorItem);
		Assert.Same(main.GetComponent<InputScheduler>(), grid.m_InputScheduler);
		Assert.Same(main.GetComponent<GameManager>(), grid.m_GameManager);
		GameCameraBase camera = main.GetComponent<GameCameraBase>();
		// The camera on Main must follow Perso's game object and use the floor's own
		// CameraZoneGroup.
		Assert.Same(perso.gameObject, camera.m_Player);
		Assert.Same(floor.GetComponentInChildren<CameraZoneGroup>(), camera.m_ZoneGroup);
		Assert.Same(main.GetComponent<IconLoader>(), Find<CupboardInteraction>("Cupboard").m_IconLoader);
	}

	[Fact]
	public void GizmosDrawTheFloorGridAndThePaintedCells()
	{
		Floor floor = LoadLevel();
		GridPainter painter = floor.transform.Find("Colliders").GetComponent<GridPainter>();
		// The painter is configured by hand: m_Values and m_Colors are parallel lists that pair 0
		// with white and 1 with red.
		painter.m_Grid = floor.GetComponentInChildren<Grid>();
		painter.m_SizeX = Scenes.WIDTH;
		painter.m_SizeY = Scenes.HEIGHT;
		painter.m_Values = new System.Collections.Generic.List<int> { 0, 1 };
		painter.m_Colors = new System.Collections.Generic.List<Color> { Color.white, Color.red };

		Scene.DrawGizmos(painter.gameObject);

		// A grid of W by H cells needs W+1 lines one way and H+1 the other, so a 3 by 2 grid draws
		// 4+3 = 7 lines.
		Assert.Equal((Scenes.HEIGHT + 1) + (Scenes.WIDTH + 1), Gizmos.Drawn.Count(line => line.StartsWith("line")));
		Assert.Contains("line (0.0, 0.0, -100.0) (640.0, 0.0, -100.0) " + Color.red, Gizmos.Drawn);
		// Exactly one cube is drawn per cell, with its colour taken from that cell's value. The
		// next two assertions check one red cell and one white cell.
		Assert.Equal(Scenes.WIDTH * Scenes.HEIGHT, Gizmos.Drawn.Count(line => line.StartsWith("cube")));
		Assert.Contains("cube (192.0, 0.0, -200.0) (5.0, 5.0, 5.0) " + Color.red, Gizmos.Drawn);
		Assert.Contains("cube (0.0, 0.0, -200.0) (5.0, 5.0, 5.0) " + Color.white, Gizmos.Drawn);
	}
}
