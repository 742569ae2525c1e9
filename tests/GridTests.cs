/*
 * Tests grid-based play: walking to an object and using it, the enter, stay and exit calls of an
 * interaction zone, the blade item and its reach, grid values that stay closed until opened, a
 * door blocking a guard's sight, and path optimisation. ZoneRecorder is an InteractionBase that
 * logs its calls and records stay only once, however often OnStay runs, so the log can be compared
 * to a short fixed list.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>An interaction that records who enters, stays in and leaves its zone</summary>
public class ZoneRecorder : InteractionBase
{
	public List<string> m_Calls = new List<string>();
	public override void OnEnter(MovingObject obj) { m_Calls.Add("enter"); }
	public override void OnStay(MovingObject obj) { if (!m_Calls.Contains("stay")) m_Calls.Add("stay"); }
	public override void OnExit(MovingObject obj) { m_Calls.Add("exit"); }
}

public class GridTests : TestLevel
{
	static Grid LevelGrid(Floor floor)
	{
		return floor.GetComponentInChildren<Grid>();
	}

	[Fact]
	public void ClickingAnObjectWalksToItTheActionKeyActivatesItAndTheExitIconLeavesIt()
	{
		LoadLevel();
		ClickWorld(new Vector3(128, 192, 0));
		Scene.Run(3);
		// Perso stops within one 32-unit cell of the cupboard it was sent to.
		Assert.True(Vector2.Distance(Perso.transform.position, new Vector2(128, 192)) <= 32);
		GameObject action = GameObject.Find("Cupboard/Pop_Action");
		Assert.NotNull(action);

		// Pressing E hides Perso in the cupboard and moves it to (128, 160), one cell below the
		// cupboard's position.
		PressKey(KeyCode.E);
		Assert.Equal(MovingObject.HiddenMode.Cupboard, Perso.GetHiddenMode());
		Assert.Equal(new Vector2(128, 160), (Vector2)Perso.transform.position);
		Scene.Run(1);
		GameObject exit = GameObject.Find("Cupboard/Pop_Getout");
		Assert.NotNull(exit);

		// Clicking at the exit icon's own position brings Perso out and lets it move again.
		ClickWorld(exit.transform.position);
		Scene.Run(1);
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());
		Assert.True(Perso.CanMove());
	}

	[Fact]
	public void AZoneOfAFlippedItemSeesEnterStayAndExitOnce()
	{
		LoadLevel(floor =>
		{
			// The zone sits at (192, 288) with offset (0, -16) and size (64, 16). Even with the
			// item flipped, (160, 288) must fall inside it and (64, 288) outside.
			GameObject zone = Scenes.Interactive(floor, "Zone", new Vector3(192, 288, 0), new Vector2(0, -16), new Vector2(64, 16));
			zone.GetComponent<Item>().m_HorizontalFlip = true;
			zone.AddComponent<ZoneRecorder>();
		});
		ZoneRecorder zone = Find<ZoneRecorder>("Zone");

		ClickWorld(new Vector3(64, 288, 0));
		Scene.Run(3);
		Assert.Empty(zone.m_Calls);
		ClickWorld(new Vector3(160, 288, 0));
		Scene.Run(2);
		// Standing in the zone gives one enter and one logged stay, and walking out adds one exit
		// with no second enter.
		Assert.Equal(new[] { "enter", "stay" }, zone.m_Calls);
		ClickWorld(new Vector3(64, 288, 0));
		Scene.Run(2);
		Assert.Equal(new[] { "enter", "stay", "exit" }, zone.m_Calls);
	}

	[Fact]
	public void TheBladeIsOffBeforeAWitnessAndKillsTheScientistsAndBreaksThePanelsInRange()
	{
		LoadLevel(floor =>
		{
			AddPNJ(floor, "Witness", new Vector3(64, 128, 0));
			AddPNJ(floor, "Scientist", new Vector3(128, 96, 0)).AddComponent<CyborgScientist>();
			Scenes.Interactive(floor, "Panel", new Vector3(96, 32, 0), Vector2.zero, Vector2.zero).AddComponent<ElectricalPanelInteraction>();
		});
		Inventory inventory = GameObject.Find("Main").GetComponent<Inventory>();
		GameObject witnessObject = GameObject.Find("Witness");
		// The witness is moved one cell above Perso's start right after loading, so the blade's
		// icon starts off.
		witnessObject.transform.position = new Vector3(64, 96, 0);

		Post("OnAddItemToInventory", "itemName", "Inv_Blade");
		Scene.Frame(1.0f / 60);
		GameObject.Find("Main").GetComponent<DynamicSave>().SaveState();
		Assert.Equal("Inv_Blade_Off", inventory.GetItem(0).m_CurrentIcon);
		Scene.Run(2);
		// Once the witness is far away, the icon turns on within one frame.
		witnessObject.transform.position = new Vector3(576, 64, 0);
		Scene.Frame(1.0f / 60);
		Assert.Equal("Inv_Blade_On", inventory.GetItem(0).m_CurrentIcon);

		MessageRecorder recorder = Listen("OnBreakElectricalPanel");
		// Key 1 uses the blade in the first slot. It kills the scientist, plays Perso's attack
		// clip and breaks the panel, which shows as one OnBreakElectricalPanel message.
		PressKey(KeyCode.Alpha1);
		Assert.True(Find<CyborgScientist>("Scientist").IsKilled());
		Assert.Equal("Explose_000", Find<tk2dAnimatedSprite>("Scientist").CurrentClip.name);
		Assert.Equal("Attack_000", Perso.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.Equal(new[] { "OnBreakElectricalPanel" }, recorder.m_Messages);
		Scene.Run(1);
		// A second later the scientist's renderer is off, and Perso left beside it for 1.5 s stays
		// where it was put.
		Assert.False(Find<Renderer>("Scientist").enabled);
		Perso.transform.position = new Vector3(128, 64, 0);
		Scene.Run(1.5f);
		Assert.Equal(new Vector2(128, 64), (Vector2)Perso.transform.position);
	}

	[Fact]
	public void AClosedAreaHasNoPathUntilItsValueIsOpened()
	{
		Floor floor = LoadLevel();
		Grid grid = LevelGrid(floor);
		// Every row of column 12 is set to -2, which cuts the level in two between columns 8 and
		// 16.
		for (int y = 0; y < Scenes.HEIGHT; ++y)
			grid.m_DefaultGrid[y * Scenes.WIDTH + 12] = -2;

		Assert.Null(grid.ComputePathFinding(new Vector2(8, 2), new Vector2(16, 2)));
		// Posting -2 as an opened value lets paths cross those cells, and removing it closes them
		// again.
		Post("OnAddOpenedValue", "value", -2);
		Assert.NotNull(grid.ComputePathFinding(new Vector2(8, 2), new Vector2(16, 2)));
		Post("OnRemoveOpenedValue", "value", -2);
		Assert.Null(grid.ComputePathFinding(new Vector2(8, 2), new Vector2(16, 2)));
	}

	[Fact]
	public void AClosedDoorStopsTheSightOfAGuard()
	{
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(320, 400, 0)));
		VisionCone cone = Find<VisionCone>("Guard");
		Perso.transform.position = new Vector3(320, 256, 0);
		Scene.Frame(1.0f / 60);
		Assert.False(cone.IsSuspicious());

		// Activate(true) clears the door from the line of sight, and the guard at (320, 400) sees
		// Perso on the next frame.
		Find<DoorInteraction>("Door").Activate(true);
		Scene.Frame(1.0f / 60);
		Assert.True(cone.IsSuspicious());
	}

	[Fact]
	public void OptimizedPathsSkipPointsButStayOffTheWalls()
	{
		Floor floor = LoadLevel();
		Grid grid = LevelGrid(floor);
		GridPath path = grid.ComputePathFinding(new Vector2(2, 2), new Vector2(10, 2));
		int before = path.Size();

		path.Optimize(grid);

		Assert.True(path.Size() < before);
		// Points come back in world units, 32 per cell, so the first point is cell (2, 2) and the
		// last is cell (10, 2).
		Assert.Equal(new Vector2(64, 64), path.GetNextPoint(0));
		Assert.Equal(new Vector2(320, 64), path.GetNextPoint(path.Size() - 1));
		// Each pair of following points is divided back into cells and must have no wall between
		// them.
		for (int i = 1; i < path.Size(); ++i)
			Assert.True(grid.IsLineFree(path.GetNextPoint(i - 1) / 32, path.GetNextPoint(i) / 32));
	}
}
