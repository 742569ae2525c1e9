/*
 * Tests for the in-game screens: the pause menu and the sub-screens it opens, the pop-up, options,
 * inventory, and the item, toy and secrets screens. Each test loads a level and shows a screen,
 * either by pressing Escape or through Show. It then drives the screen with PressKey, ClickGui,
 * the mouse position and posted messages, and reads its state back through ScreenOf, Part, Text
 * and the GUIManager's list of shown screens. Several tests rely on that list being ordered with
 * the screen on top first, and on Scene.Run(0.6f) letting a change of screen complete before the
 * list is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GuiTests : TestLevel
{
	/// <summary>
	/// Shows a screen by posting OnDisplayScreen, then runs a single 1/60 s frame so the screen can
	/// react before the caller inspects it.
	/// </summary>
	static void Show(GUIManager.GUIType type, params object[] more)
	{
		// The message arguments are a flat list of name/value pairs. "screenID" and the type come
		// first, followed by any extra pairs the caller passes. For example, Show(type, "a", 1)
		// posts "screenID", type, "a", 1.
		Post("OnDisplayScreen", new object[] { "screenID", type }.Concat(more).ToArray());
		Scene.Frame(1.0f / 60);
	}




	static void LoadMenus(MenuScheduler.MenuState state)
	{
		Post("OnSetMenuState", "state", state);
		Application.LoadLevel("Menus");
		Scene.Frame(1.0f / 60);
	}

	[Fact]
	public void EscapeInALevelPausesAndOpensThePauseMenu()
	{
		LoadLevel();
		PressKey(KeyCode.Escape);
		Assert.True(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
		Assert.True(Shown(GUIManager.GUIType.PauseGUI));
	}

	[Fact]
	public void PauseMenuMovesByArrowsAndRollOverAndOpensScreensThatComeBackToIt()
	{
		LoadLevel();
		PressKey(KeyCode.Escape);
		PauseGUI pause = ScreenOf<PauseGUI>(GUIManager.GUIType.PauseGUI);
		// The NavBar marker starts under Cont_Retry. Its parent's name tells which entry is
		// highlighted, and the asserts below read that name.
		Transform navBar = pause.transform.Find("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Retry/NavBar");
		Assert.NotNull(navBar);
		// From Cont_Retry, Up lands on Cont_Options. Two Downs from there reach Cont_Stage, so the
		// highlight moves across the Up and Down groups of entries.
		PressKey(KeyCode.UpArrow);
		Assert.Equal("Cont_Options", navBar.parent.name);
		PressKey(KeyCode.DownArrow);
		PressKey(KeyCode.DownArrow);
		Assert.Equal("Cont_Stage", navBar.parent.name);
		// The pointer is moved to (640, 300) and one frame is run. The rollover alone, with no
		// click, moves the highlight to Cont_Secrets.
		Input.mousePosition = new Vector3(640, 360 - 60, 0);
		Scene.Frame(1.0f / 60);
		Assert.Equal("Cont_Secrets", navBar.parent.name);

		// For each sub-screen, the test clicks the entry and waits 0.6 s, then checks that another
		// screen is on top. It then presses Escape, waits again, and checks that the same PauseGUI
		// instance is back on top.
		foreach (string entry in new[] { "Cont_Options", "Cont_Toys", "Cont_Items", "Cont_Secrets" })
		{
			ClickGui(pause.transform.Find("Cont_Menu/Cont_Txt/Cont_Txt_Down/" + entry).gameObject);
			Scene.Run(0.6f);
			GUIScreen opened = Gui.GetShownScreens()[0];
			Assert.NotSame(pause, opened);
			PressKey(KeyCode.Escape);
			Scene.Run(0.6f);
			Assert.Same(pause, Gui.GetShownScreens()[0]);
		}
		Assert.Equal(3, Gui.GetShownScreens().Count);

		// Escape on the bare pause menu closes it and resumes the game. A second Escape reopens
		// it, and the highlight has gone back to Cont_Retry.
		PressKey(KeyCode.Escape);
		Assert.False(Shown(GUIManager.GUIType.PauseGUI));
		Assert.False(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
		PressKey(KeyCode.Escape);
		Assert.Equal("Cont_Retry", navBar.parent.name);
		// Return on the Cont_Retry entry closes the pause menu within 0.6 s.
		PressKey(KeyCode.Return);
		Scene.Run(0.6f);
		Assert.False(Shown(GUIManager.GUIType.PauseGUI));
	}

	[Fact]
	public void ClicksAndRollOversReachOnlyTheScreenOnTop()
	{
		LoadLevel();
		// The newspaper takes inventory slot 1. Clicking that slot while the pause menu covers the
		// level must not change Perso's hidden mode.
		Post("OnAddItemToInventory", "itemName", "Inv_Newspaper");
		PressKey(KeyCode.Escape);
		ClickGui(Part(ScreenOf<InventoryGUI>(GUIManager.GUIType.InventoryGUI), "Cont_Bt_Obj_1"));
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());

		PauseGUI pause = ScreenOf<PauseGUI>(GUIManager.GUIType.PauseGUI);
		Transform navBar = pause.transform.Find("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Retry/NavBar");
		// Once Options is open over the pause menu, a click on the pause menu's Stage entry must
		// not open the pop-up or move its highlight, which stays on Cont_Options.
		ClickGui(Part(pause, "Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Options"));
		Scene.Run(0.6f);
		ClickGui(Part(pause, "Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Stage"));
		Assert.False(Shown(GUIManager.GUIType.PopUpGUI));
		Assert.Equal("Cont_Options", navBar.parent.name);
		PressKey(KeyCode.Escape);
		Scene.Run(0.6f);
		Assert.Same(pause, Gui.GetShownScreens()[0]);
		PressKey(KeyCode.Escape);
		Assert.False(Shown(GUIManager.GUIType.PauseGUI));
	}

	[Fact]
	public void EscapeDuringTheFadeToASubScreenNeitherRetriesNorReopensThePauseMenu()
	{
		LoadLevel();
		// Perso is first walked for 3 s, so a restart of the level would show up as a change in
		// his position. The recorder also catches any OnRetryLevel message.
		ClickWorld(new Vector3(320, 384, 0));
		Scene.Run(3.0f);
		Vector3 position = Perso.transform.position;
		MessageRecorder recorder = Listen("OnRetryLevel");
		PressKey(KeyCode.Escape);
		PauseGUI pause = ScreenOf<PauseGUI>(GUIManager.GUIType.PauseGUI);
		// Escape is pressed straight after the click, with no frames run in between. It must not
		// close the opening Toys screen or reach the pause menu's Retry, and after 0.6 s Toys is
		// on top with the pause menu under it.
		ClickGui(Part(pause, "Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Toys"));
		PressKey(KeyCode.Escape);
		Scene.Run(0.6f);
		Assert.Empty(recorder.m_Messages);
		Assert.Equal(position, Perso.transform.position);
		Assert.Same(ScreenOf<ToysGUI>(GUIManager.GUIType.ToyGUI), Gui.GetShownScreens()[0]);
		Assert.Same(pause, Gui.GetShownScreens()[1]);
	}

	[Fact]
	public void PopUpChoicesCallTheirCallerBackAndGoBackToTheStageSelection()
	{
		LoadLevel();
		PressKey(KeyCode.Escape);
		PauseGUI pause = ScreenOf<PauseGUI>(GUIManager.GUIType.PauseGUI);
		PopUpGUI popUp = ScreenOf<PopUpGUI>(GUIManager.GUIType.PopUpGUI);
		GameObject stage = pause.transform.Find("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Stage").gameObject;

		// The Stage entry opens a yes/no pop-up. Choise2, the "No" answer, closes it and leaves
		// the pause menu. Escape also dismisses it without closing the pause menu.
		ClickGui(stage);
		Assert.True(Shown(GUIManager.GUIType.PopUpGUI));
		Assert.Equal("Go back to the stage selection?", Text(popUp, "Cont_txt_Infos"));
		Assert.Equal("No", Text(popUp, "Cont_Choise2"));
		ClickGui(Part(popUp, "Cont_Choise2"));
		Assert.False(Shown(GUIManager.GUIType.PopUpGUI));
		ClickGui(stage);
		PressKey(KeyCode.Escape);
		Assert.False(Shown(GUIManager.GUIType.PopUpGUI));
		Assert.True(Shown(GUIManager.GUIType.PauseGUI));

		// Choise1 confirms. Within 0.5 s the Menus level is loaded and the level selection screen
		// is shown.
		ClickGui(stage);
		ClickGui(Part(popUp, "Cont_Choise1"));
		Scene.Run(0.5f);
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.True(Shown(GUIManager.GUIType.LevelSelectionGUI));
	}

	[Fact]
	public void OptionsToggleSoundSetTheVolumeRebindFreeKeysAndSave()
	{
		LoadLevel();
		Show(GUIManager.GUIType.OptionsGUI);
		OptionsGUI options = ScreenOf<OptionsGUI>(GUIManager.GUIType.OptionsGUI);

		// Each sound toggle writes its value through StaticSave at once. Clicking volume step
		// Cont_03 stores 0.6, and the images of steps 3 and 4 change with it.
		ClickGui(Part(options, "Cont_Sound/Cont_Music"));
		Assert.Equal(0, StaticSave.GetMusicOn());
		Assert.True(Part(options, "Cont_Sound/Cont_Music/Bt_Off").activeSelf);
		ClickGui(Part(options, "Cont_Sound/Cont_FX"));
		Assert.Equal(0, StaticSave.GetFXOn());
		ClickGui(Part(options, "Cont_Sound/Cont_Volume/Cont_Volume/Cont_03"));
		Assert.Equal(0.6f, StaticSave.GetVolume(), 3);
		Assert.True(Part(options, "Cont_Sound/Cont_Volume/Cont_Volume/Cont_03/3").activeSelf);
		Assert.True(Part(options, "Cont_Sound/Cont_Volume/Cont_Volume/Cont_04/4b").activeSelf);

		// Clicking the action key shows the Filtre overlay while the screen waits for a key.
		// UpArrow and W leave KEY_ACTION at E, while F is accepted and becomes the new binding,
		// the button's label and the end of the wait.
		ClickGui(Part(options, "Cont_Controls_PC/Cont_Bt_Action"));
		Assert.True(Part(options, "Filtre").activeSelf);
		PressKey(KeyCode.UpArrow);
		PressKey(KeyCode.W);
		Assert.Equal(KeyCode.E, StaticSave.GetKey(InputWrapper.KeyType.KEY_ACTION));
		PressKey(KeyCode.F);
		Assert.Equal(KeyCode.F, StaticSave.GetKey(InputWrapper.KeyType.KEY_ACTION));
		Assert.Equal("F", Text(options, "Cont_Controls_PC/Cont_Bt_Action"));
		Assert.False(Part(options, "Filtre").activeSelf);

		// Escape leaves the screen. After the preferences are reloaded, the new key and the music
		// setting are still there, so they were written on the way out.
		PressKey(KeyCode.Escape);
		PlayerPrefs.Reload();
		Assert.Equal(KeyCode.F, StaticSave.GetKey(InputWrapper.KeyType.KEY_ACTION));
		Assert.Equal(0, StaticSave.GetMusicOn());
	}

	[Fact]
	public void InventoryShowsItemsUsesActiveOnesLocksAndClosesGaps()
	{
		LoadLevel();
		InventoryGUI inventory = ScreenOf<InventoryGUI>(GUIManager.GUIType.InventoryGUI);
		MessageRecorder recorder = Listen("OnInventoryItemClicked");
		// Two coffees share slot 1 with a count of "2", and the newspaper goes to slot 2. The
		// coffee's Off icon shows it is not usable, while the newspaper shows On.
		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		Post("OnAddItemToInventory", "itemName", "Inv_Newspaper");
		GameObject slot1 = Part(inventory, "Cont_Bt_Obj_1");
		Assert.True(Part(inventory, "Cont_Bt_Obj_1/Inv_Coffee_Off").activeSelf);
		Assert.Equal("2", Text(inventory, "Cont_Bt_Obj_1/Cont_Number"));
		Assert.True(Part(inventory, "Cont_Bt_Obj_2/Inv_Newspaper_On").activeSelf);

		// A click on an Off item sends no OnInventoryItemClicked. After OnActivateInventoryItem
		// switches it On, the same click sends exactly one.
		ClickGui(slot1);
		Assert.Empty(recorder.m_Messages);
		Post("OnActivateInventoryItem", "itemName", "Inv_Coffee");
		Assert.True(Part(inventory, "Cont_Bt_Obj_1/Inv_Coffee_On").activeSelf);
		ClickGui(slot1);
		Assert.Single(recorder.m_Messages);

		// While the inventory is disabled, clicks are ignored and the slot's BG_On background is
		// hidden.
		Post("OnDisableInventory", "itemsToSave", new System.Collections.Generic.List<string> { "Inv_Newspaper" });
		ClickGui(slot1);
		Assert.Single(recorder.m_Messages);
		Assert.False(Part(inventory, "Cont_Bt_Obj_1/BG_On").GetComponent<Renderer>().enabled);
		Post("OnEnableInventory");
		Post("OnDeactivateInventoryItem", "itemName", "Inv_Coffee");
		Assert.True(Part(inventory, "Cont_Bt_Obj_1/Inv_Coffee_Off").activeSelf);

		// Removing both coffees empties slot 1, which plays Bt_Out. After 0.3 s the newspaper has
		// moved up to item 0 and slot 1, and slot 2 is hidden. Alpha1 then uses the newspaper
		// through slot 1, making the second message.
		Post("OnRemoveItemFromInventory", "itemName", "Inv_Coffee");
		Post("OnRemoveItemFromInventory", "itemName", "Inv_Coffee");
		Assert.Equal("Bt_Out", slot1.GetComponent<Animation>().playingClip);
		Scene.Run(0.3f);
		Assert.Equal("Inv_Newspaper", GameObject.Find("Main").GetComponent<Inventory>().GetItem(0).m_Name);
		Assert.True(Part(inventory, "Cont_Bt_Obj_1/Inv_Newspaper_On").activeSelf);
		Assert.False(Part(inventory, "Cont_Bt_Obj_2").activeSelf);
		PressKey(KeyCode.Alpha1);
		Assert.Equal(2, recorder.m_Messages.Count);
	}

	[Fact]
	public void ItemsToysAndSecretsShowWhatTheProfileUnlocked()
	{
		LoadLevel();
		Profile profile = StaticSave.GetCurrentProfile();
		// The profile marks the card as used, toy (1, 1) as found and bank (1, 2) as opened. These
		// three flags drive what the three screens below show.
		profile.SetItemUsed("Inv_Card");
		profile.SetToyFound(1, 1);
		profile.SetBankOpened(1, 2);

		Show(GUIManager.GUIType.ItemsGUI);
		ItemsGUI items = ScreenOf<ItemsGUI>(GUIManager.GUIType.ItemsGUI);
		Assert.True(Part(items, "Cont_Items/Inv_Card/unlocked").activeSelf);
		Assert.True(Part(items, "Cont_Items/Inv_Newspaper/locked").activeSelf);
		Assert.Equal("Security card", Text(items, "Cont_Name"));
		// The selection starts on the card, and Left plays FX_GUI_ERROR. Right moves on to a
		// locked item, whose name shows as "???" once 1 s has passed.
		PressKey(KeyCode.LeftArrow);
		Assert.Contains("FX_GUI_ERROR", AudioSource.Played);
		PressKey(KeyCode.RightArrow);
		Scene.Run(1);
		Assert.Equal("???", Text(items, "Cont_Name"));

		Show(GUIManager.GUIType.ToyGUI);
		ToysGUI toys = ScreenOf<ToysGUI>(GUIManager.GUIType.ToyGUI);
		Assert.Equal("Toy 1-1", Text(toys, "Cont_Name"));
		Assert.Equal("06%", Text(toys, "Cont_Titre"));

		Show(GUIManager.GUIType.SecretsGUI);
		SecretsGUI secrets = ScreenOf<SecretsGUI>(GUIManager.GUIType.SecretsGUI);
		Assert.True(Part(secrets, "Cont_secrets/Cont_01/Part02").activeSelf);
		Assert.False(Part(secrets, "Cont_secrets/Cont_01/Part01").activeSelf);
		Assert.Equal("World 1", Text(secrets, "Cont_World"));
		// While world 2 is locked, Right keeps "World 1". After UnlockLevel(1, 0), the same key
		// moves on to "World 2".
		PressKey(KeyCode.RightArrow);
		Assert.Equal("World 1", Text(secrets, "Cont_World"));
		profile.UnlockLevel(1, 0);
		PressKey(KeyCode.RightArrow);
		Assert.Equal("World 2", Text(secrets, "Cont_World"));
		Assert.True(Part(secrets, "Null").activeSelf);
	}
}
