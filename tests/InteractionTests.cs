/*
 * Tests for the level's interactive objects. Most tests call LoadLevel with a callback that adds
 * one interaction to the floor, using Add, Sprite, Animated and Belt, before the level starts. The
 * test then puts Perso in its zone with Enter and triggers it with E, a slot key or a posted
 * message. Many tests check the two kinds of reset: after Save.SaveState, OnGameOver goes back to
 * the saved state, while OnRetryLevel goes back to the level's start. Slot reads the Inventory,
 * where an emptied slot reads "None".
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InteractionTests : TestLevel
{
	/// <summary>
	/// The spot where most test objects are placed. With 32-unit cells, 448 / 32 = 14 and 224 / 32
	/// = 7, which is cell (14, 7) in the distributor test.
	/// </summary>
	static readonly Vector3 SPOT = new Vector3(448, 224, 0);

	/// <summary>
	/// Builds an interactive object on the floor through Scenes.Interactive and adds the
	/// interaction component T. zoneMin and zoneMax are offsets from the position that bound where
	/// Perso can use it.
	/// </summary>
	static T Add<T>(Floor floor, string name, Vector3 position, Vector2 zoneMin, Vector2 zoneMax) where T : Component
	{
		return Scenes.Interactive(floor, name, position, zoneMin, zoneMax).AddComponent<T>();
	}

	/// <summary>An object with a placeholder sprite, under a parent</summary>
	static GameObject Sprite(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.AddComponent<tk2dSprite>();
		return go;
	}

	/// <summary>
	/// Like Sprite, but adds a tk2dAnimatedSprite with one clip given by its clip string.
	/// </summary>
	static tk2dAnimatedSprite Animated(Transform parent, string name, string clip)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.AddClip(clip);
		return sprite;
	}


	/// <summary>
	/// Moves Perso straight to a position, with no walking, and runs one frame so zones and
	/// triggers can react.
	/// </summary>
	static void Enter(Vector3 position)
	{
		Perso.transform.position = position;
		Scene.Frame(1.0f / 60);
	}

	static Inventory.InventoryItem Slot(int index)
	{
		return GameObject.Find("Main").GetComponent<Inventory>().GetItem(index);
	}

	static DynamicSave Save
	{
		get { return GameObject.Find("Main").GetComponent<DynamicSave>(); }
	}

	[Fact]
	public void TheChairSwapsToItsInteractiveFormUntilReset()
	{
		// The chair's interactive form is a separate sprite. Activate shows it and hides the
		// chair, and OnRetryLevel swaps them back.
		LoadLevel(floor => Add<ChairInteraction>(floor, "Chair", SPOT, Vector2.zero, Vector2.zero).m_InteractiveForm = Sprite(floor.transform.Find("InteractiveObjectGroup"), "Chair_Form"));
		ChairInteraction chair = Find<ChairInteraction>("Chair");
		Assert.False(Find<Renderer>("Chair_Form").enabled);

		chair.Activate(false);
		Assert.True(Find<Renderer>("Chair_Form").enabled);
		Assert.False(chair.renderer.enabled);
		Post("OnRetryLevel");
		Assert.False(Find<Renderer>("Chair_Form").enabled);
		Assert.True(chair.renderer.enabled);
	}

	[Fact]
	public void ClimbingPlaysItsAnimationThenPutsPersoCrawlingOnTheUpperFloor()
	{
		LoadLevel(floor =>
		{
			// The zone spans (-32, -48) to (0, 0) relative to the spot, so the Enter point SPOT +
			// (0, -32) is inside it.
			ClimbInteraction climb = Add<ClimbInteraction>(floor, "Climb", SPOT, new Vector2(-32, -48), new Vector2(32, 0));
			climb.m_ClimbAnimation = Animated(climb.transform, "Climb_Anim", "Climb_000:6:12:once");
			climb.m_FloorToDisplay = SecondFloor(floor);
			climb.m_RenderDataToDisplay = new GameObject("Upper_Render");
		});
		MessageRecorder recorder = Listen("OnEnableInventory");
		Enter(SPOT + new Vector3(0, -32, 0));
		// E hides Perso and plays Climb_Anim. After 1 s he is on Floor2, under PlayerLayer,
		// crawling with Crawl_180, and the upper floor's render data is shown.
		PressKey(KeyCode.E);
		Assert.False(Perso.renderer.enabled);
		Assert.True(GameObject.Find("Climb_Anim") != null);
		Scene.Run(1);

		Assert.Equal("Floor2", Perso.m_CurrentFloor.name);
		Assert.Equal("PlayerLayer", Perso.transform.parent.name);
		Assert.True(Perso.IsCrawling());
		Assert.Equal("Crawl_180", Perso.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.True(GameObject.Find("Upper_Render") != null);
	}

	[Fact]
	public void TheCoffeeCupTakesTheLaxativeAndIsInfectedUntilRetry()
	{
		LoadLevel(floor => Add<CoffeeCupInteraction>(floor, "Cup", SPOT, new Vector2(-32, -32), new Vector2(32, 32)));
		// Standing in the cup's zone switches the laxative icon to On. Alpha1 then uses slot 1 on
		// the cup, which infects it and plays one of Perso's Action_ clips.
		Post("OnAddItemToInventory", "itemName", "Inv_Laxative");
		CoffeeCupInteraction cup = Find<CoffeeCupInteraction>("Cup");
		Enter(SPOT);
		Assert.Equal("Inv_Laxative_On", Slot(0).m_CurrentIcon);

		PressKey(KeyCode.Alpha1);
		Assert.True(cup.IsInfected());
		Assert.StartsWith("Action_", Perso.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Post("OnRetryLevel");
		Assert.False(cup.IsInfected());
	}

	[Fact]
	public void TheComputerBreaksWithACoffeeAndIsReportedWhenUsed()
	{
		LoadLevel(floor =>
		{
			ComputerPNJInteraction computer = Add<ComputerPNJInteraction>(floor, "Computer", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			computer.m_BrokenAnimation = Sprite(computer.transform, "Computer_Broken");
		});
		MessageRecorder recorder = Listen("OnBrokenComputerUsed");
		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		ComputerPNJInteraction computer = Find<ComputerPNJInteraction>("Computer");
		Enter(SPOT);
		// The coffee breaks the computer and empties slot 1. Using the broken computer sends
		// OnBrokenComputerUsed once.
		PressKey(KeyCode.Alpha1);

		Assert.True(GameObject.Find("Computer_Broken") != null);
		Assert.Equal("None", Slot(0).m_Name);
		computer.ActivateScreen(true);
		Assert.Single(recorder.m_Messages);
		// The break happens before the save, so OnGameOver keeps the computer broken. OnRetryLevel
		// goes back to the level's start and repairs it.
		Save.SaveState();
		Post("OnGameOver");
		Assert.True(GameObject.Find("Computer_Broken") != null);
		Post("OnRetryLevel");
		Assert.True(GameObject.Find("Computer_Broken") == null);
	}

	[Fact]
	public void TheContainerTakesTheBomb()
	{
		LoadLevel(floor =>
		{
			ContainerInteraction container = Add<ContainerInteraction>(floor, "Container", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			container.m_Bomb = Sprite(container.transform, "Container_Bomb");
		});
		// Using the bomb from slot 1 while in the container's zone stores it in the container and
		// empties the slot.
		Post("OnAddItemToInventory", "itemName", "Inv_Bombe");
		ContainerInteraction container = Find<ContainerInteraction>("Container");
		Assert.False(container.HasBomb());
		Enter(SPOT);
		PressKey(KeyCode.Alpha1);

		Assert.True(container.HasBomb());
		Assert.Equal("None", Slot(0).m_Name);
	}

	/// <summary>
	/// Adds a ConveyorBelt at (384, 288) with ID 7. The belt-related tests look for that ID and
	/// that height.
	/// </summary>
	static ConveyorBelt Belt(Floor floor)
	{
		ConveyorBelt belt = Scenes.Child(floor, "InteractiveObjectGroup", "Belt", new Vector3(384, 288, 0)).AddComponent<ConveyorBelt>();
		belt.m_ID = 7;
		return belt;
	}

	[Fact]
	public void TheConveyorObjectInteractionPutsTheBombOnTheMovingBelt()
	{
		LoadLevel(floor =>
		{
			ConveyorBeltObjectInteraction put = Add<ConveyorBeltObjectInteraction>(floor, "BeltPut", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			put.m_ConveyorBelt = Belt(floor);
			put.m_UpperItemBatcher = floor.transform.Find("UpperItemBatcher").gameObject;
		});
		// The bomb is put on the belt as an Inv_Bombe object. It carries the belt's ID 7 and sits
		// at the belt's y of 288, and the next second moves it more than 40 units to the right.
		Post("OnAddItemToInventory", "itemName", "Inv_Bombe");
		Enter(SPOT);
		Assert.Equal("Inv_Bombe_On", Slot(0).m_CurrentIcon);
		PressKey(KeyCode.Alpha1);
		Scene.Run(1);

		GameObject bomb = GameObject.Find("Inv_Bombe");
		Assert.NotNull(bomb);
		Assert.Equal(7, bomb.GetComponent<FallingObject>().m_ConveyorBeltID);
		Assert.Equal("None", Slot(0).m_Name);
		Assert.Equal(288, bomb.transform.position.y);
		float x = bomb.transform.position.x;
		Scene.Run(1);
		Assert.True(bomb.transform.position.x > x + 40);

		// A retry removes the bomb and sends exactly one OnMovingObjectRemoved.
		MessageRecorder recorder = Listen("OnMovingObjectRemoved");
		Post("OnRetryLevel");
		Assert.True(GameObject.Find("Inv_Bombe") == null);
		Assert.Equal(new[] { "OnMovingObjectRemoved" }, recorder.m_Messages);
	}

	[Fact]
	public void ABeltStartedBeforeItsSwitchRunsAsTheSwitchShowsAfterARetry()
	{
		LoadLevel(floor =>
		{
			ConveyorBelt conveyor = Belt(floor);
			ConveyorBeltSwitchInteraction control = Add<ConveyorBeltSwitchInteraction>(floor, "Switch", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			control.m_ConveyorBelt = conveyor;
			control.m_LightNormal = Sprite(control.transform, "Light_Normal");
			control.m_LightReversed = Sprite(control.transform, "Light_Reversed");
			// The switch is built already Off while its belt is not set. After a retry, the belt
			// follows the switch and is Off.
			control.m_State = ConveyorBeltSwitchInteraction.SwitchState.Off;
		});
		Post("OnRetryLevel");
		Assert.Equal(ConveyorBelt.ConveyorBeltState.Off, Find<ConveyorBelt>("Belt").GetState());
	}

	[Fact]
	public void TheSwitchCyclesTheBeltNormalOffReversedOffNormal()
	{
		LoadLevel(floor =>
		{
			ConveyorBeltSwitchInteraction belt = Add<ConveyorBeltSwitchInteraction>(floor, "Switch", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			belt.m_ConveyorBelt = Belt(floor);
			belt.m_LightNormal = Sprite(belt.transform, "Light_Normal");
			belt.m_LightReversed = Sprite(belt.transform, "Light_Reversed");
		});
		ConveyorBelt conveyor = Find<ConveyorBelt>("Belt");
		Enter(SPOT);
		// Each E press steps the belt through Off, Reversed, Off and Normal. Four presses bring it
		// back to where it started, with the Normal light on.
		ConveyorBelt.ConveyorBeltState[] expected = { ConveyorBelt.ConveyorBeltState.Off, ConveyorBelt.ConveyorBeltState.Reversed,
			ConveyorBelt.ConveyorBeltState.Off, ConveyorBelt.ConveyorBeltState.Normal };
		foreach (ConveyorBelt.ConveyorBeltState state in expected)
		{
			PressKey(KeyCode.E);
			Assert.Equal(state, conveyor.GetState());
		}
		Assert.True(Find<Renderer>("Light_Normal").enabled);
		PressKey(KeyCode.E);
		PressKey(KeyCode.E);
		Assert.True(Find<Renderer>("Light_Reversed").enabled);
		Assert.False(Find<Renderer>("Light_Normal").enabled);
		// The state is saved at Reversed and one more press turns the belt Off. OnGameOver
		// restores Reversed and its light, while OnRetryLevel goes back to the level's Normal.
		Save.SaveState();
		PressKey(KeyCode.E);
		Post("OnGameOver");
		Assert.Equal(ConveyorBelt.ConveyorBeltState.Reversed, conveyor.GetState());
		Assert.True(Find<Renderer>("Light_Reversed").enabled);
		Post("OnRetryLevel");
		Assert.Equal(ConveyorBelt.ConveyorBeltState.Normal, conveyor.GetState());
		Assert.True(Find<Renderer>("Light_Normal").enabled);
	}

	[Fact]
	public void TheDistributorIsPushedACellAndOpensItsHiddenInteractionAfterTwoPushes()
	{
		LoadLevel(floor =>
		{
			GameObject distributor = Scenes.Child(floor, "GroundLayer", "Distributor", SPOT);
			Item item = distributor.AddComponent<Item>();
			// The collider zone (440..456, 216..232) covers cell (14, 7), so that cell starts out
			// taken.
			item.m_ColliderZone = new RaycastZone { m_Min = new Vector2(440, 216), m_Max = new Vector2(456, 232) };
			item.m_OccluderZone = new RaycastZone { m_Min = new Vector2(440, 216), m_Max = new Vector2(456, 232) };
			Animated(distributor.transform, "Fx_Left", "Hit_000:3:12:once");
			Animated(distributor.transform, "Fx_Right", "Hit_000:3:12:once");
			GameObject push = Sprite(distributor.transform, "Push");
			push.GetComponent<tk2dSprite>().zoneMin = new Vector2(-48, -16);
			push.GetComponent<tk2dSprite>().zoneMax = new Vector2(48, 16);
			InteractiveObject interactive = push.AddComponent<InteractiveObject>();
			push.AddComponent<Animation>().AddClip("Push_Right:0.3@0.29:OnDistributorPushed");
			push.GetComponent<Animation>().AddClip("Push_Left:0.3@0.29:OnDistributorPushed");
			DistributorInteraction pushing = push.AddComponent<DistributorInteraction>();
			pushing.m_Item = item;
			pushing.m_InteractiveObject = interactive;
			// A value of 2 matches the two pushes after which the Hidden washbasin becomes
			// activable.
			pushing.m_LeftToRight = 2;
			pushing.m_InteractionHided = Add<WashbasinInteraction>(floor, "Hidden", new Vector3(544, 224, 0), Vector2.zero, Vector2.zero);
		});
		Grid grid = Perso.GetGrid();
		WashbasinInteraction hidden = Find<WashbasinInteraction>("Hidden");
		Assert.False(grid.IsFree(14, 7));
		Assert.False(hidden.IsActivable());

		// Perso stands 40 units left of the distributor. After E and 1.5 s it has moved one cell
		// right, to x 480, freeing (14, 7) and taking (15, 7).
		Enter(SPOT + new Vector3(-40, 0, 0));
		PressKey(KeyCode.E);
		Scene.Run(1.5f);
		Assert.Equal(SPOT.x + 32, GameObject.Find("Distributor").transform.position.x);
		Assert.True(grid.IsFree(14, 7));
		Assert.False(grid.IsFree(15, 7));
		Assert.False(hidden.IsActivable());

		// SPOT.x - 8 = 440, which is again 40 units left of the distributor now at 480. The second
		// push brings it to x 512 and releases Perso.
		Enter(SPOT + new Vector3(-8, 0, 0));
		PressKey(KeyCode.E);
		Scene.Run(1.5f);
		Assert.Equal(SPOT.x + 64, GameObject.Find("Distributor").transform.position.x);
		Assert.True(hidden.IsActivable());
		Assert.True(Perso.CanMove());
		// A retry puts the distributor back on its starting cell and hides the washbasin again.
		Post("OnRetryLevel");
		Assert.Equal(SPOT.x, GameObject.Find("Distributor").transform.position.x);
		Assert.False(grid.IsFree(14, 7));
		Assert.False(hidden.IsActivable());
	}

	[Fact]
	public void TheDonutBoxGivesItsObjectThenALaxativeDonutOnceInfected()
	{
		LoadLevel(floor => Add<DonutBoxInteraction>(floor, "Inv_Donut", SPOT, new Vector2(-32, -32), new Vector2(32, 32)).m_DialogID = 0);
		Post("OnAddItemToInventory", "itemName", "Inv_Laxative");
		Enter(SPOT);
		Assert.Equal("Inv_Laxative_On", Slot(0).m_CurrentIcon);
		// Leaving the box's zone, 96 units below, turns the laxative icon back to Off.
		Enter(SPOT + new Vector3(0, -96, 0));
		Assert.Equal("Inv_Laxative_Off", Slot(0).m_CurrentIcon);

		// The laxative infects the box. E then opens the dialog, which pauses the game, and Return
		// closes it and hands out a laxative donut in the second slot.
		Enter(SPOT);
		PressKey(KeyCode.Alpha1);
		Scene.Run(1);
		PressKey(KeyCode.E);
		Assert.True(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
		PressKey(KeyCode.Return);
		Assert.False(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
		Assert.Equal("Inv_LaxativeDonut", Slot(1).m_Name);
		// After a retry the box is no longer infected, so the same steps give a plain donut in the
		// first slot and leave the second empty.
		Post("OnRetryLevel");
		Enter(SPOT);
		PressKey(KeyCode.E);
		PressKey(KeyCode.Return);
		Assert.Equal("Inv_Donut", Slot(0).m_Name);
		Assert.Equal("None", Slot(1).m_Name);

		// Left with no dialog, its default ID, the box gives its object as well
		Find<DonutBoxInteraction>("Inv_Donut").m_DialogID = -1;
		Enter(SPOT);
		PressKey(KeyCode.E);
		PressKey(KeyCode.Return);
		Assert.Equal(2, Slot(0).m_Count);
	}

	[Fact]
	public void TheDoorOpensForPersoAndAPNJAndClosesBehindThem()
	{
		LoadLevel();
		DoorInteraction door = Find<DoorInteraction>("Door");
		ClickWorld(new Vector3(320, 384, 0));
		bool opened = false;
		// The loop walks Perso for at most 300 frames of 1/60 s, which is 5 s. At each frame it
		// records whether the door showed Door_Opened with its closed sprite hidden.
		for (int i = 0; i < 300 && Perso.IsMoving(); ++i)
		{
			Scene.Frame(1.0f / 60);
			opened |= GameObject.Find("Door_Opened") != null && !door.renderer.enabled;
		}
		Assert.True(opened);
		// Half a second after the walk ends, the door is closed again and stays open to non-player
		// characters.
		Scene.Run(0.5f);
		Assert.True(door.renderer.enabled);
		Assert.True(GameObject.Find("Door_Opened") == null);
		Assert.True(door.IsInteractiveWithPNJ());
	}

	[Fact]
	public void TheElectricalPanelBreaksWithACoffeeBringsDarknessAndStaysBrokenAfterAGameOver()
	{
		LoadLevel(floor =>
		{
			ElectricalPanelInteraction panel = Add<ElectricalPanelInteraction>(floor, "Panel", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			panel.m_BrokenAnimation = Sprite(panel.transform, "Panel_Broken");
		});
		MessageRecorder recorder = Listen("OnBreakElectricalPanel");
		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		Enter(SPOT);
		// The coffee breaks the panel, and OnBreakElectricalPanel is sent once.
		PressKey(KeyCode.Alpha1);
		Assert.True(GameObject.Find("Panel_Broken") != null);
		Assert.Single(recorder.m_Messages);

		// With the break saved, OnGameOver keeps the panel broken and sends the message a second
		// time. A retry repairs it.
		Save.SaveState();
		Post("OnGameOver");
		Assert.True(GameObject.Find("Panel_Broken") != null);
		Assert.Equal(2, recorder.m_Messages.Count);
		Post("OnRetryLevel");
		Assert.True(GameObject.Find("Panel_Broken") == null);
	}

	[Fact]
	public void TheEndLevelDoorFinishesTheLevelAndShowsTheProgress()
	{
		LoadLevel();
		// Entering the end door at (576, 432) pauses the game and shows EndDoor_Opened.
		Enter(new Vector3(576, 432, 0));
		Assert.True(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
		Assert.True(GameObject.Find("EndDoor_Opened") != null);
		Scene.Run(1.5f);

		// After 1.5 s the level selection screen is on top, the in-game screen is gone, and level
		// (0, 1) of the profile is unlocked.
		GUIManager gui = GameObject.Find("Main").GetComponent<GUIManager>();
		Assert.Same(gui.GetScreen(GUIManager.GUIType.LevelSelectionGUI), gui.GetShownScreens()[0]);
		Assert.DoesNotContain(gui.GetScreen(GUIManager.GUIType.IngameGUI), gui.GetShownScreens());
		Assert.True(StaticSave.GetCurrentProfile().IsLevelUnlocked(0, 1));
	}

	[Fact]
	public void TheDemoEndsAfterWorldOneLevelFourOnTheUnlockScreen()
	{
		// An InAppPurchase object is created before the level loads. The level ExWorld1_Lvl4 is
		// registered with the default floor setup and loaded directly.
		new GameObject("InAppPurchase").AddComponent<InAppPurchase>();
		Scene.Register("ExWorld1_Lvl4", () => Scenes.BuildLevel(null));
		Application.LoadLevel("ExWorld1_Lvl4");
		Scene.Run(0.1f);
		Enter(new Vector3(576, 432, 0));
		Scene.Run(1.5f);

		// Finishing that level leads to the Menus level with UnlockGUI on top, instead of the
		// level selection screen.
		Assert.Equal("Menus", Application.loadedLevelName);
		GUIManager gui = GameObject.Find("Main").GetComponent<GUIManager>();
		Assert.Same(gui.GetScreen(GUIManager.GUIType.UnlockGUI), gui.GetShownScreens()[0]);
	}

	/// <summary>
	/// Builds a second floor named Lower and sets up either a FallInteraction or a
	/// GoDownInteraction to move Perso there. Both kinds hide the current floor and an Upper_Render
	/// object. Any other interaction type is left unchanged.
	/// </summary>
	static void LowerFloorObjects(Floor floor, InteractionBase interaction, string animation)
	{
		Floor lower = SecondFloor(floor);
		lower.name = "Lower";
		GameObject hidden = new GameObject("Upper_Render");
		if (interaction is FallInteraction fall)
		{
			fall.m_FallAnimation = Animated(lower.transform.Find("AnimatedSprites"), "Fall_Anim", animation);
			fall.m_BrokenVersion = Sprite(fall.transform, "Fall_Broken");
			fall.m_FloorToGo = lower;
			fall.m_FloorToHide = floor;
			fall.m_RenderDataToHide = hidden;
		}
		else if (interaction is GoDownInteraction down)
		{
			down.m_GoDownAnimation = Animated(down.transform, "GoDown_Anim", animation);
			down.m_FloorToGo = lower;
			down.m_FloorToHide = floor;
			down.m_RenderDataToHide = hidden;
		}
	}

	[Fact]
	public void FallingThroughTakesPersoToTheLowerFloor()
	{
		// The fall zone is ±32 around the spot, so entering the spot triggers it at once. Perso
		// stops and his sprite pauses while the fall plays, and after 2 s he can move on Lower and
		// the broken version is shown.
		LoadLevel(floor => LowerFloorObjects(floor, Add<FallInteraction>(floor, "Fall", SPOT, new Vector2(-32, -32), new Vector2(32, 32)), "Fall_000:6:12:once"));
		Renderer broken = Find<Renderer>("Fall_Broken");
		FallInteraction fall = Find<FallInteraction>("Fall");
		Assert.False(broken.enabled);
		Enter(SPOT);
		Assert.False(Perso.CanMove());
		Assert.True(Perso.GetComponent<tk2dAnimatedSprite>().Paused);
		Scene.Run(2);

		Assert.Equal("Lower", Perso.m_CurrentFloor.name);
		Assert.True(Perso.CanMove());
		Assert.True(broken.enabled);
		// The fall is saved, so OnGameOver keeps the broken version and leaves Board/Floor1
		// inactive, which is why Find returns null.
		Save.SaveState();
		Post("OnGameOver");
		Assert.True(broken.enabled);
		Assert.True(GameObject.Find("Board/Floor1") == null);

		// The floor shown again, as the floors' display (outside this code) does: a retry makes the pipe whole for good
		fall.m_FloorToHide.gameObject.SetActive(true);
		Post("OnRetryLevel");
		Scene.Frame(1.0f / 60);
		Post("OnGameOver");
		Assert.False(broken.enabled);

		// A pipe left with no broken version (Start only warns) is put back too
		fall.m_BrokenVersion = null;
		Post("OnGameOver");
		Post("OnRetryLevel");
		Assert.True(fall.renderer.enabled);
	}

	[Fact]
	public void GoingDownTakesPersoToTheLowerFloor()
	{
		// The zone runs from the spot up to 32 above it, and Perso enters 16 above. After E and 1
		// s he is visible on Lower at SPOT + (32, -19).
		LoadLevel(floor => LowerFloorObjects(floor, Add<GoDownInteraction>(floor, "GoDown", SPOT, new Vector2(-32, 0), new Vector2(32, 32)), "GoDown_000:6:12:once"));
		Enter(SPOT + new Vector3(0, 16, 0));
		PressKey(KeyCode.E);
		Scene.Run(1);

		Assert.Equal("Lower", Perso.m_CurrentFloor.name);
		Assert.Equal(SPOT + new Vector3(32, -19, 0), new Vector3(Perso.transform.position.x, Perso.transform.position.y, 0));
		Assert.True(Perso.renderer.enabled);
	}

	[Fact]
	public void TheLoadingZoneTakesPersoHiddenInABoxOnly()
	{
		LoadLevel(floor => Add<LoadingZoneInteraction>(floor, "Loader", SPOT, new Vector2(-32, -32), new Vector2(64, 64)));
		// Without a box, entering the zone leaves Perso unhidden. He steps out 96 units down,
		// clicks Inv_Box, and enters again.
		Enter(SPOT);
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());
		Enter(SPOT + new Vector3(0, -96, 0));
		Post("OnInventoryItemClicked", "itemName", "Inv_Box");
		Enter(SPOT);

		// Inside the box, Perso is hidden in LoadingZone mode. He is placed at SPOT + (35, 27) and
		// held there.
		Assert.Equal(MovingObject.HiddenMode.LoadingZone, Perso.GetHiddenMode());
		Assert.Equal(SPOT + new Vector3(35, 27, 0), new Vector3(Perso.transform.position.x, Perso.transform.position.y, 0));
		Assert.True(Find<LoadingZoneInteraction>("Loader").HasPlayerInside());
		Assert.False(Perso.CanMove());
	}

	[Fact]
	public void ThePhotocopierWorksBreaksWithACoffeeAndIsReportedWhenUsedBroken()
	{
		LoadLevel(floor =>
		{
			PhotocopierPNJInteraction copier = Add<PhotocopierPNJInteraction>(floor, "Copier", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			copier.m_AnimatedSprite = Sprite(copier.transform, "Copier_Working");
			copier.m_BrokenAnimation = Sprite(copier.transform, "Copier_Broken");
		});
		MessageRecorder recorder = Listen("OnBrokenPhotocopierUsed");
		PhotocopierPNJInteraction copier = Find<PhotocopierPNJInteraction>("Copier");
		// Activate on the working copier shows Copier_Working and plays FX_PNJ_PHOTOCOPIER, and
		// DeActivate hides it.
		copier.Activate(false);
		Assert.True(Find<Renderer>("Copier_Working").enabled);
		Assert.Contains("FX_PNJ_PHOTOCOPIER", AudioSource.Played);
		copier.DeActivate(false);
		Assert.False(Find<Renderer>("Copier_Working").enabled);

		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		Enter(SPOT);
		// After the coffee breaks the copier, Activate sends OnBrokenPhotocopierUsed once. A retry
		// repairs the copier.
		PressKey(KeyCode.Alpha1);
		Assert.True(GameObject.Find("Copier_Broken") != null);
		copier.Activate(false);
		Assert.Single(recorder.m_Messages);
		Post("OnRetryLevel");
		Assert.True(GameObject.Find("Copier_Broken") == null);
	}

	[Fact]
	public void TheSecurityDoorOpensWithItsCardAndItsRightDoorAndOpensItsArea()
	{
		LoadLevel(floor =>
		{
			SecurityDoorInteraction left = Add<SecurityDoorInteraction>(floor, "SecurityLeft", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			SecurityDoorInteraction right = Add<SecurityDoorInteraction>(floor, "SecurityRight", SPOT + new Vector3(32, 0, 0), Vector2.zero, Vector2.zero);
			foreach (SecurityDoorInteraction door in new[] { left, right })
			{
				door.m_LightAnim = Animated(door.transform, door.name + "_Light", "Light_000:2:12");
				door.m_CloseDoorAnim = Animated(door.transform, door.name + "_Open", "Open_000:6:12:once");
				// Both doors use the area value -3, the same value written into the grid cell
				// below.
				door.m_AreaValue = -3;
			}
			left.m_RightDoor = right;
			// The left door's collider zone (440..456, 280..296) covers cell (14, 9), so that cell
			// starts out taken.
			left.GetComponent<Item>().m_ColliderZone = new RaycastZone { m_Min = new Vector2(440, 280), m_Max = new Vector2(456, 296) };
		});
		Grid grid = Perso.GetGrid();
		// The index 12 * WIDTH + 14 is the cell read back as IsFree(14, 12). Giving it the area
		// value -3 ties it to the doors.
		grid.m_DefaultGrid[12 * Scenes.WIDTH + 14] = -3;
		Post("OnAddItemToInventory", "itemName", "Inv_Card");
		Assert.False(grid.IsFree(14, 9));
		Enter(SPOT);
		// Using the card hides the right door at once. After 1 s the door cell (14, 9) and the
		// area cell (14, 12) are free, the card is used up, and the left door cannot be activated
		// again.
		PressKey(KeyCode.Alpha1);
		Assert.False(Find<SecurityDoorInteraction>("SecurityRight").renderer.enabled);
		Scene.Run(1);

		Assert.True(grid.IsFree(14, 12));
		Assert.True(grid.IsFree(14, 9));
		Assert.Equal("None", Slot(0).m_Name);
		Assert.False(Find<SecurityDoorInteraction>("SecurityLeft").IsActivable());
		// The opening is saved, so OnGameOver keeps the area free. A retry closes it again, and a
		// game over one frame later keeps it closed.
		Save.SaveState();
		Post("OnGameOver");
		Assert.True(grid.IsFree(14, 12));
		Post("OnRetryLevel");
		Assert.False(grid.IsFree(14, 9));
		Assert.False(grid.IsFree(14, 12));
		Assert.True(Find<SecurityDoorInteraction>("SecurityLeft").IsActivable());
		Scene.Frame(1.0f / 60);
		Post("OnGameOver");
		Assert.False(grid.IsFree(14, 12));
	}

	[Fact]
	public void AnObjectThatStartsAfterTheSaveIsSavedAndComesBackByAGameOver()
	{
		CoffeeCupInteraction cup = null;
		// The cup is built inactive and is activated only after LoadLevel. Its first frame
		// therefore comes after the level has started, yet OnGameOver still leaves it activable.
		LoadLevel(floor => (cup = Add<CoffeeCupInteraction>(floor, "Cup", SPOT, new Vector2(-32, -32), new Vector2(32, 32))).gameObject.SetActive(false));
		cup.gameObject.SetActive(true);
		Scene.Frame(1.0f / 60);
		Post("OnGameOver");
		Assert.True(cup.IsActivable());
	}

	[Fact]
	public void TheScannerSoundsTheAlarmForALureOnly()
	{
		LoadLevel(floor =>
		{
			SecurityScannerInteraction scanner = Add<SecurityScannerInteraction>(floor, "Scanner", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			scanner.m_AlarmLight = Animated(scanner.transform, "Alarm", "Alarm_000:2:12");
			scanner.m_ScannerScreen = Animated(scanner.transform, "Screen", "Scan_000:4:12:once");
			scanner.m_ConveyorBelt = Belt(floor);
		});
		MessageRecorder recorder = Listen("OnConveyorBeltAlarm");
		// The bomb and the lure come from their prefabs. Each is placed 96 units left of the
		// scanner, announced with OnMovingObjectCreated, moved onto the scanner for one frame,
		// then moved 96 units past it.
		foreach (string name in new[] { "Inv_Bombe", "Inv_Leurre" })
		{
			GameObject obj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/" + name));
			obj.transform.parent = GameObject.Find("UpperItemBatcher").transform;
			obj.transform.position = SPOT + new Vector3(-96, 0, 0);
			Post("OnMovingObjectCreated", "object", obj.GetComponent<MovingObject>());
			Scene.Frame(1.0f / 60);
			obj.transform.position = SPOT;
			Scene.Frame(1.0f / 60);
			// Both objects make the scanner screen appear. Only the lure shows the alarm light and
			// starts a looping sound.
			Assert.True(GameObject.Find("Screen") != null);
			Assert.Equal(name == "Inv_Leurre", GameObject.Find("Alarm") != null);
			Assert.Equal(name == "Inv_Leurre", System.Array.Exists(Find<SecurityScannerInteraction>("Scanner").GetComponents<AudioSource>(), source => source.loop && source.isPlaying));
			obj.transform.position = SPOT + new Vector3(96, 0, 0);
			Scene.Frame(1.0f / 60);
		}
		// Over both passes, only one OnConveyorBeltAlarm is sent.
		Assert.Single(recorder.m_Messages);
	}

	[Fact]
	public void TheServerBreaksAfterItsHitLimit()
	{
		LoadLevel(floor =>
		{
			ServerInteraction server = Add<ServerInteraction>(floor, "Server", SPOT, new Vector2(-48, -32), new Vector2(48, 32));
			// With a hit limit of 2, the first E from the left only shows Server_Damaged1. The
			// second destroys the server, sends OnServerDestroyed once, and lets Perso move again.
			server.m_HitLimit = 2;
			server.m_LeftHit = Animated(server.transform, "Server_LeftHit", "Hit_000:3:12:once");
			server.m_RightHit = Animated(server.transform, "Server_RightHit", "Hit_000:3:12:once");
			server.m_HitAnimation = Animated(server.transform, "Server_Hit", "Hit_000:3:12:once");
			server.m_FinalExplosion = Animated(server.transform, "Server_Explosion", "Explosion_000:3:12:once");
			server.m_Damaged1 = Sprite(server.transform, "Server_Damaged1");
			server.m_Damaged2 = Sprite(server.transform, "Server_Damaged2");
			server.m_Damaged3 = Sprite(server.transform, "Server_Damaged3");
			server.m_DestroyedVersion = Sprite(server.transform, "Server_Destroyed");
		});
		MessageRecorder recorder = Listen("OnServerDestroyed");
		ServerInteraction server = Find<ServerInteraction>("Server");
		Enter(SPOT + new Vector3(-40, 0, 0));
		PressKey(KeyCode.E);
		Scene.Run(1);
		Assert.True(GameObject.Find("Server_Damaged1") != null);
		Assert.False(server.IsDestroyed());

		PressKey(KeyCode.E);
		Scene.Run(1);
		Assert.True(server.IsDestroyed());
		Assert.Equal(new[] { "OnServerDestroyed" }, recorder.m_Messages);
		Assert.True(GameObject.Find("Server_Destroyed") != null);
		Assert.True(Perso.CanMove());
		Post("OnRetryLevel");
		Assert.False(server.IsDestroyed());
	}

	[Fact]
	public void TheTrolleyTakesWeightsAndBreaksTheWindowWithThree()
	{
		LoadLevel(floor =>
		{
			Transform group = floor.transform.Find("InteractiveObjectGroup");
			GameObject window = Sprite(group, "Window");
			window.transform.position = SPOT + new Vector3(-128, 0, 0);
			TrolleyInteraction trolley = Add<TrolleyInteraction>(floor, "Trolley", SPOT, new Vector2(-16, -32), new Vector2(48, 32));
			trolley.m_Window = window.AddComponent<BreakableWindow>();
			trolley.m_Speed = 400;
			// The trolley and three weighted sprites, Trolley_1 to Trolley_3, all sit at the spot
			// with an Item and a MovingObject. The check avoids adding a second Item to the
			// trolley, which may already carry one.
			foreach (GameObject version in new[] { trolley.gameObject }.Concat(Enumerable.Range(1, 3).Select(i => Sprite(group, "Trolley_" + i))))
			{
				version.transform.position = SPOT;
				if (version.GetComponent<Item>() == null)
					version.AddComponent<Item>();
				version.AddComponent<MovingObject>();
			}
			// m_WeightedVersions[i] is Trolley_{i+1}, the version shown once i + 1 weights are
			// loaded.
			for (int i = 0; i < 3; ++i)
				trolley.m_WeightedVersions[i] = GameObject.Find("Trolley_" + (i + 1));
		});
		Post("OnAddItemToInventory", "itemName", "Inv_Weight");
		Post("OnAddItemToInventory", "itemName", "Inv_Weight");
		Post("OnAddItemToInventory", "itemName", "Inv_Weight");
		// Perso comes in while the interactions are off: the trolley takes him once they are back
		Post("OnDisableInteractions");
		Enter(SPOT + new Vector3(16, 0, 0));
		Post("OnEnableInteractions");
		Scene.Frame(1.0f / 60);
		// Each weight is used through an OnInventoryItemClicked message, with 1 s between them.
		// After three weights, Trolley_3 replaces the bare trolley and the slot is empty.
		for (int i = 0; i < 3; ++i)
		{
			Post("OnInventoryItemClicked", "itemName", "Inv_Weight");
			Scene.Run(1);
		}
		Assert.True(Find<Renderer>("Trolley_3").enabled);
		Assert.False(Find<Renderer>("Trolley").enabled);
		Assert.Equal("None", Slot(0).m_Name);

		// E sends the loaded trolley toward the window, 128 units to the left. Within 3 s the
		// window is broken, Trolley_3 is back at the spot's x to one decimal, and Perso can move.
		PressKey(KeyCode.E);
		Scene.Run(3);
		Assert.True(Find<BreakableWindow>("Window").IsBroken());
		Assert.Equal(SPOT.x, GameObject.Find("Trolley_3").transform.position.x, 1);
		Assert.True(Perso.CanMove());
		// A retry repairs the window and shows the bare trolley again.
		Post("OnRetryLevel");
		Assert.False(Find<BreakableWindow>("Window").IsBroken());
		Assert.True(Find<Renderer>("Trolley").enabled);
		Assert.False(Find<Renderer>("Trolley_3").enabled);
	}

	[Fact]
	public void TheValveSmokesAndComesBackAfterItsTime()
	{
		LoadLevel(floor =>
		{
			ValveInteraction valve = Add<ValveInteraction>(floor, "Valve", SPOT, new Vector2(-32, -32), new Vector2(32, 32));
			valve.m_LightOn = Sprite(valve.transform, "Valve_On");
			valve.m_LightOff = Sprite(valve.transform, "Valve_Off");
			valve.m_Smoke = Animated(valve.transform, "Valve_Smoke", "Smoke_000:4:12").gameObject;
		});
		MessageRecorder recorder = Listen("OnActivateSmoke", "OnDeActivateSmoke");
		Enter(SPOT);
		// E starts the smoke and switches the light to Off. By 3.1 s the smoke is gone and the On
		// light is still hidden. It shows again within 2 more seconds, after one OnActivateSmoke
		// and then one OnDeActivateSmoke.
		PressKey(KeyCode.E);
		Assert.True(GameObject.Find("Valve_Smoke") != null);
		Assert.True(GameObject.Find("Valve_Off") != null);
		Scene.Run(3.1f);
		Assert.True(GameObject.Find("Valve_Smoke") == null);
		Assert.True(GameObject.Find("Valve_On") == null);
		Scene.Run(2);
		Assert.True(GameObject.Find("Valve_On") != null);
		Assert.Equal(new[] { "OnActivateSmoke", "OnDeActivateSmoke" }, recorder.m_Messages);
	}

	[Fact]
	public void TheWashbasinRuns()
	{
		LoadLevel(floor => Add<WashbasinInteraction>(floor, "Washbasin", SPOT, Vector2.zero, Vector2.zero).m_AnimatedSprite = Sprite(floor.transform.Find("InteractiveObjectGroup"), "Water"));
		WashbasinInteraction washbasin = Find<WashbasinInteraction>("Washbasin");
		Assert.True(GameObject.Find("Water") == null);
		// The water sprite exists only between Activate and DeActivate.
		washbasin.Activate(false);
		Assert.True(GameObject.Find("Water") != null);
		washbasin.DeActivate(false);
		Assert.True(GameObject.Find("Water") == null);
	}

	[Fact]
	public void DonutsArePutDownReplacedPickedUpEatenAndGoneAfterARetry()
	{
		LoadLevel();
		Post("OnAddItemToInventory", "itemName", "Inv_Donut");
		Post("OnAddItemToInventory", "itemName", "Inv_Donut");
		Post("OnAddItemToInventory", "itemName", "Inv_Donut");
		DonutsManager donuts = GameObject.Find("Main").GetComponent<DonutsManager>();
		// The first donut is put down at (64, 59) in the stock level.
		PressKey(KeyCode.Alpha1);
		Scene.Run(1);
		Assert.Single(donuts.GetDonutList());
		Assert.Equal(new Vector2(64, 59), (Vector2)donuts.GetDonutList()[0].m_DonutTransform.position);

		// After walking toward (128, 64), another donut is put down. The list still holds one
		// donut, now at (128, 59), and the slot count has dropped from 3 to 1.
		ClickWorld(new Vector3(128, 64, 0));
		Scene.Run(1);
		PressKey(KeyCode.Alpha1);
		Scene.Run(1);
		Assert.Single(donuts.GetDonutList());
		Assert.Equal(new Vector2(128, 59), (Vector2)donuts.GetDonutList()[0].m_DonutTransform.position);
		Assert.Equal(1, Slot(0).m_Count);

		// E picks the donut back up, emptying the list and raising the count to 2.
		PressKey(KeyCode.E);
		Assert.Empty(donuts.GetDonutList());
		Assert.Equal(2, Slot(0).m_Count);

		PressKey(KeyCode.Alpha1);
		Scene.Run(1);
		// Eating the donut removes it from the list and from the scene.
		Post("OnEatDonut", "donut", donuts.GetDonutList()[0]);
		Assert.Empty(donuts.GetDonutList());
		Assert.True(GameObject.Find("Inv_Donut") == null);

		// A donut put down before a retry is gone once the frame after the retry has run.
		PressKey(KeyCode.Alpha1);
		Scene.Run(1);
		Post("OnRetryLevel");
		Scene.Frame(1.0f / 60);
		Assert.Empty(donuts.GetDonutList());
		Assert.True(GameObject.Find("Inv_Donut") == null);
	}
}
