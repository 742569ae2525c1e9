/*
 * Builds the example host's scenes in code. Register maps "Menus" and every world/level name to a
 * builder. Each builder starts from BuildMain's "Main" object, which holds the camera, the input
 * and GUI managers. BuildLevel adds the game managers to Main, then makes a board with one floor.
 * It fills the floor's grid with walls, places the player and four interactive objects under the
 * floor's layers, runs the optional extra step, and finally calls Board.RepairLevel. Child and
 * Interactive are the helpers that put objects into a layer that Floor.Create must provide.
 */
using System;
using UnityEngine;

/// <summary>
/// The host's scenes: "Menus", and the levels "ExWorldW_LvlL", each a board with one floor built by Floor.Create,
/// walls in its grid, Perso, a door, a cupboard, a donut box and the end-level door, joined by Board.RepairLevel.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Grid size in cells. m_DefaultGrid is a flat array of WIDTH × HEIGHT = 300 cells, where cell
	/// (x, y) sits at index y * WIDTH + x.
	/// </summary>
	public const int WIDTH = 20;
	public const int HEIGHT = 15;

	public static void Register()
	{
		Scene.Register("Menus", BuildMenus);
		// Registers WORLD_COUNT × LEVELS_PER_WORLD names. They all use the same layout, since none
		// passes an extra step.
		for (int world = 1; world <= Profile.WORLD_COUNT; ++world)
			for (int level = 1; level <= Profile.LEVELS_PER_WORLD; ++level)
				Scene.Register("ExWorld" + world + "_Lvl" + level, () => BuildLevel(null));
	}

	public static GameObject BuildMain()
	{
		GameObject main = new GameObject("Main");
		// Program.ScreenPoint measures the camera-relative offsets from here. For example, an
		// object at (320, 320) sits 80 units above this point. At z -100 the camera is in front of
		// the objects, which are built at z 0.
		main.transform.position = new Vector3(320, 240, -100);
		main.AddComponent<Camera>();
		main.AddComponent<InputScheduler>();
		main.AddComponent<TextManager>();
		main.AddComponent<GUIManager>();
		main.AddComponent<MenuScheduler>();
		return main;
	}

	public static void BuildMenus()
	{
		BuildMain();
	}

	/// <summary>Builds the level; "extra" adds to the floor before the level is repaired</summary>
	public static void BuildLevel(Action<Floor> extra)
	{
		GameObject main = BuildMain();
		main.AddComponent<IconLoader>();
		main.AddComponent<GameManager>();
		main.AddComponent<TimeManager>();
		main.AddComponent<DynamicSave>();
		main.AddComponent<Inventory>();
		main.AddComponent<InteractionManager>();
		main.AddComponent<ZCorrectorManager>();
		main.AddComponent<tk2dCamera>();
		main.AddComponent<GameCameraBase>();
		main.AddComponent<LevelStart>();

		Board board = new GameObject("Board").AddComponent<Board>();
		// The layers looked up below by name ("GroundLayer", "PlayerLayer",
		// "InteractiveObjectGroup", "UpperItemBatcher") come from Floor.Create. A missing
		// "UpperItemBatcher" would make the .gameObject access below throw.
		Floor floor = Floor.Create(board);
		floor.name = "Floor1";
		floor.transform.parent = board.transform;

		Grid grid = floor.GetComponentInChildren<Grid>();
		grid.m_TileMap.width = WIDTH;
		grid.m_TileMap.height = HEIGHT;
		// A new array is all zeros, so every cell starts open and only the loops below set walls.
		grid.m_DefaultGrid = new int[WIDTH * HEIGHT];
		// A wall across the floor at row 10, open at column 10 where the door stands, and a wall at column 6 up to row 6
		for (int x = 0; x < WIDTH; ++x)
			if (x != 10) grid.m_DefaultGrid[10 * WIDTH + x] = 1;
		// The row-10 wall covers indices 200 to 219 except 210. The column-6 wall covers the 7
		// indices 6, 26, 46, … 126.
		for (int y = 0; y <= 6; ++y)
			grid.m_DefaultGrid[y * WIDTH + 6] = 1;
		GameObject cursor = Child(floor, "GroundLayer", "Cursor", Vector3.zero);
		cursor.AddComponent<tk2dSprite>();
		cursor.AddComponent<Item>();
		grid.m_Cursor = cursor;

		DonutsManager donuts = main.AddComponent<DonutsManager>();
		donuts.m_DonutPrefab = (GameObject)Resources.Load("Prefabs/Inv_Donut");
		donuts.m_RadioactiveDonutPrefab = (GameObject)Resources.Load("Prefabs/Inv_RadioactiveDonut");
		donuts.m_LaxativeDonutPrefab = (GameObject)Resources.Load("Prefabs/Inv_LaxativeDonut");
		donuts.m_UpperItemBatcher = floor.transform.Find("UpperItemBatcher").gameObject;

		// Instantiate names the copy "Perso(Clone)". The rename is needed because Program.State
		// and DynamicSave find the player by the name "Perso".
		GameObject perso = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Perso"));
		perso.name = "Perso";
		perso.transform.parent = floor.transform.Find("PlayerLayer");
		perso.transform.position = new Vector3(64, 64, 0);

		GameObject door = Interactive(floor, "Door", new Vector3(320, 320, 0), new Vector2(-16, -48), new Vector2(16, 48));
		door.GetComponent<Item>().m_OccluderZone = new RaycastZone { m_Min = new Vector2(304, 312), m_Max = new Vector2(336, 328) };
		// The opened door is a separate object at the same position. DoorInteraction receives it,
		// and it is built without an InteractiveObject, so it has no click collider.
		GameObject openedDoor = Child(floor, "InteractiveObjectGroup", "Door_Opened", new Vector3(320, 320, 0));
		openedDoor.AddComponent<tk2dSprite>();
		openedDoor.AddComponent<Item>();
		door.AddComponent<DoorInteraction>().m_OpenedDoor = openedDoor;

		GameObject cupboard = Interactive(floor, "Cupboard", new Vector3(128, 192, 0), new Vector2(-24, -48), new Vector2(24, 8));
		// The cupboard's interactive point lies 32 units below its centre, inside its zone, which
		// runs from -48 to 8 in y.
		cupboard.GetComponent<tk2dSprite>().interactivePoint = new Vector2(0, -32);
		GameObject cupboardAnimation = new GameObject("Cupboard_Anim");
		cupboardAnimation.transform.parent = cupboard.transform;
		tk2dAnimatedSprite cupboardSprite = cupboardAnimation.AddComponent<tk2dAnimatedSprite>();
		cupboardSprite.AddClip("Cupboard_In:6:12:once");
		cupboardSprite.AddClip("Cupboard_Out:6:12:once");
		cupboard.AddComponent<CupboardInteraction>().m_AnimatedSprite = cupboardSprite;

		GameObject donutBox = Interactive(floor, "DonutBox", new Vector3(448, 96, 0), new Vector2(-40, -48), new Vector2(40, 8));
		donutBox.AddComponent<DonutBoxInteraction>().m_DialogID = 0;

		GameObject endDoor = Interactive(floor, "EndDoor", new Vector3(576, 448, 0), new Vector2(-24, -48), new Vector2(24, 8));
		GameObject openedEndDoor = Child(floor, "InteractiveObjectGroup", "EndDoor_Opened", new Vector3(576, 448, 0));
		openedEndDoor.AddComponent<tk2dSprite>();
		endDoor.AddComponent<EndLevelDoorInteraction>().m_OpenedDoor = openedEndDoor;

		// The extra step runs after every standard object exists and before RepairLevel, so
		// whatever it adds is repaired along with the rest.
		if (extra != null)
			extra(floor);

		board.RepairLevel();
	}

	/// <summary>An object in a layer of the floor</summary>
	public static GameObject Child(Floor floor, string layer, string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		// Parenting comes first, so the position set next is a world position, not one relative to
		// the layer.
		go.transform.parent = floor.transform.Find(layer);
		go.transform.position = position;
		return go;
	}

	/// <summary>An interactive object: a placeholder sprite giving its interactive zone, an Item, and a collider to click on</summary>
	public static GameObject Interactive(Floor floor, string name, Vector3 position, Vector2 zoneMin, Vector2 zoneMax)
	{
		// The 32×32 click box is the same for every object, whatever the sprite's zone size. It
		// sits on a child at the object's centre, and InteractiveObject receives it.
		GameObject go = Child(floor, "InteractiveObjectGroup", name, position);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.zoneMin = zoneMin;
		sprite.zoneMax = zoneMax;
		go.AddComponent<Item>();
		GameObject clickable = new GameObject("Collider");
		clickable.transform.parent = go.transform;
		clickable.transform.localPosition = Vector3.zero;
		clickable.AddComponent<BoxCollider>().size = new Vector3(32, 32, 1);
		go.AddComponent<InteractiveObject>().m_InteractiveCollider = clickable;
		return go;
	}
}

/// <summary>The host's level start: shows the in-game screens</summary>
public class LevelStart : MonoBehaviour
{
	void Start()
	{
		// IngameGUI is posted first and InventoryGUI second, so GUIManager's order ends with the
		// inventory as the newest screen.
		foreach (GUIManager.GUIType type in new[] { GUIManager.GUIType.IngameGUI, GUIManager.GUIType.InventoryGUI })
		{
			System.Collections.Hashtable data = new System.Collections.Hashtable();
			data.Add("screenID", type);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
		}
	}
}
