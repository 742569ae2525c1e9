/*
 * Drives the menu screens with posted notifications, simulated clicks and key presses. It then
 * checks which GUI screens are shown, which parts are active, what texts read and which scene is
 * loaded. LoadMenus loads the "Menus" scene, posts the menu state and level-selection parameters,
 * then runs one frame so the screens apply them. Levels are unlocked through the current
 * StaticSave profile, and Scene.Run advances time so that animations and screen transitions finish
 * before the assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : TestLevel
{
	/// <summary>
	/// The world is always posted as 0. progressAnim asks for the end-of-level progress animation
	/// starting from the given level, and inMenuScene is passed as given.
	/// </summary>
	static void LoadMenus(MenuScheduler.MenuState state, bool inMenuScene = true, bool progressAnim = false, int level = 0)
	{
		Application.LoadLevel("Menus");
		Post("OnSetMenuState", "state", state);
		Post("OnSetLevelSelectionParameters", "world", 0, "level", level, "isInMenuScene", inMenuScene, "progressAnim", progressAnim);
		// A single frame at 60 fps lets the screens react to both posted notifications before the
		// caller inspects them.
		Scene.Frame(1.0f / 60);
	}

	/// <summary>
	/// The trailing slash lets a slot name such as "Cont_Level2" be appended directly.
	/// </summary>
	const string LEVELS = "Cont_Interface/Cont_SelectLevel/Cont_Levels/";

	[Fact]
	public void TheDemoSelectsOnlyUnlockedLevelsOfItsFourAndGoLoadsTheLevel()
	{
		// The InAppPurchase object exists before "Menus" loads, so the menus can find it.
		new GameObject("InAppPurchase").AddComponent<InAppPurchase>();
		LoadMenus(MenuScheduler.MenuState.LevelSelection);
		LevelSelectionv2GUI selection = ScreenOf<LevelSelectionv2GUI>(GUIManager.GUIType.LevelSelectionGUI);
		Assert.True(Shown(GUIManager.GUIType.LevelSelectionGUI));
		// With a fresh profile, the fifth slot and the world arrows are hidden and level 2 shows
		// its Base_Off marker.
		Assert.False(Part(selection, LEVELS + "Cont_Level5").activeSelf);
		Assert.False(Part(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows").activeSelf);
		Assert.True(Part(selection, LEVELS + "Cont_Level2/Base_Off").activeSelf);
		Transform gary = selection.transform.Find(LEVELS + "Cont_Gary");
		// Gary's starting x is recorded so the test can tell whether a click moved him.
		float start = gary.position.x;

		// Clicking a locked slot leaves Gary in place after a full second.
		ClickGui(Part(selection, LEVELS + "Cont_Level2"));
		Scene.Run(1);
		Assert.Equal(start, gary.position.x);

		// Unlocking world 0, index 1 makes slot "Cont_Level2" selectable, so slot names count from
		// 1 while indices count from 0.
		StaticSave.GetCurrentProfile().UnlockLevel(0, 1);
		ClickGui(Part(selection, LEVELS + "Cont_Level2"));
		Scene.Run(1);
		Assert.Equal(selection.transform.Find(LEVELS + "Cont_Level2").position.x, gary.position.x);

		// GO loads the selected level's scene after a 0.3 second transition.
		ClickGui(Part(selection, "Cont_GO"));
		Scene.Run(0.3f);
		Assert.Equal("ExWorld1_Lvl2", Application.loadedLevelName);
	}

	[Fact]
	public void TheEndOfLevelProgressUnlocksTheNextLevelAndWorldsChangeOnlyWhenUnlocked()
	{
		StaticSave.GetCurrentProfile().UnlockLevel(0, 1);
		// Level 1 with progressAnim opens the end-of-level panel, and while it shows, GO does not
		// leave "Menus".
		LoadMenus(MenuScheduler.MenuState.LevelSelection, true, true, 1);
		LevelSelectionv2GUI selection = ScreenOf<LevelSelectionv2GUI>(GUIManager.GUIType.LevelSelectionGUI);
		Assert.True(Part(selection, "Cont_Interface/Cont_EndLevel").activeSelf);
		ClickGui(Part(selection, "Cont_GO"));
		Assert.Equal("Menus", Application.loadedLevelName);

		// After three seconds Gary reaches the unlocked slot, which switches to Base_On, and the
		// panel closes.
		Scene.Run(3);
		Transform gary = selection.transform.Find(LEVELS + "Cont_Gary");
		Assert.Equal(selection.transform.Find(LEVELS + "Cont_Level2").position.x, gary.position.x);
		Assert.True(Part(selection, LEVELS + "Cont_Level2/Base_On").activeSelf);
		Assert.False(Part(selection, "Cont_Interface/Cont_EndLevel").activeSelf);
		Assert.Equal("World 1", Text(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World"));

		GameObject arrow = Part(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows/ArrowR");
		// The right arrow leaves the world at "World 1" until world index 1 has a level unlocked.
		// After UnlockLevel(1, 0), the same click shows "World 2".
		ClickGui(arrow);
		Assert.Equal("World 1", Text(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World"));
		StaticSave.GetCurrentProfile().UnlockLevel(1, 0);
		ClickGui(arrow);
		Assert.Equal("World 2", Text(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World"));

		ClickGui(Part(selection, "Cont_Back"));
		Scene.Run(0.3f);
		Assert.True(Shown(GUIManager.GUIType.MainMenuGUI));
	}

	[Fact]
	public void TheProgressAfterAFinishedLevelStartsFromThatLevel()
	{
		StaticSave.GetCurrentProfile().UnlockLevel(1, 1);
		// Perso is moved to a set position in ExWorld2_Lvl2, and frames are stepped until level
		// selection becomes the first shown screen.
		Application.LoadLevel("ExWorld2_Lvl2");
		Scene.Run(0.1f);
		Perso.transform.position = new Vector3(576, 432, 0);
		while (!(Gui.GetShownScreens()[0] is LevelSelectionv2GUI))
			Scene.Frame(1.0f / 60);

		LevelSelectionv2GUI selection = ScreenOf<LevelSelectionv2GUI>(GUIManager.GUIType.LevelSelectionGUI);
		Transform gary = selection.transform.Find(LEVELS + "Cont_Gary");
		Assert.Equal("World 2", Text(selection, "Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World"));
		// Progress starts at the finished level's slot. Three seconds later Gary stands on the
		// next slot, which is now Base_On.
		Assert.Equal(selection.transform.Find(LEVELS + "Cont_Level2").position.x, gary.position.x);
		Scene.Run(3);
		Assert.Equal(selection.transform.Find(LEVELS + "Cont_Level3").position.x, gary.position.x);
		Assert.True(Part(selection, LEVELS + "Cont_Level3/Base_On").activeSelf);
	}

	[Fact]
	public void TheIntroGoesThroughItsImagesThenStartsTheFirstLevelAndAsksBeforeGoingBack()
	{
		LoadMenus(MenuScheduler.MenuState.MainMenu);
		Post("OnDisplayScreen", "screenID", GUIManager.GUIType.IntroGUI);
		IntroGUI intro = ScreenOf<IntroGUI>(GUIManager.GUIType.IntroGUI);
		Transform images = intro.transform.Find("Cont_Images");

		// One right-arrow press plus one second of animation shifts the image strip to x = -1376,
		// compared to one decimal place.
		PressKey(KeyCode.RightArrow);
		Scene.Run(1);
		Assert.Equal(-1376, images.localPosition.x, 1);
		// Escape opens the "go back" confirmation popup, and the second Escape dismisses it while
		// staying in the intro.
		PressKey(KeyCode.Escape);
		Assert.True(Shown(GUIManager.GUIType.PopUpGUI));
		Assert.Equal("Go back to the main menu?", Text(Gui.GetScreen(GUIManager.GUIType.PopUpGUI), "Cont_txt_Infos"));
		PressKey(KeyCode.Escape);

		PressKey(KeyCode.RightArrow);
		Scene.Run(1);
		// The third image is the last, so one more press starts the first level instead of
		// sliding.
		PressKey(KeyCode.RightArrow);
		Scene.Run(0.3f);
		Assert.Equal("ExWorld1_Lvl1", Application.loadedLevelName);
	}

	[Fact]
	public void TheObtainedObjectIsShownWithItsDescriptionUntilClosed()
	{
		LoadLevel();
		// Each pass reopens the screen and closes it a different way: Space, Return, or a click on
		// the screen for KeyCode.None.
		foreach (KeyCode key in new[] { KeyCode.Space, KeyCode.Return, KeyCode.None })
		{
			Post("OnDisplayScreen", "screenID", GUIManager.GUIType.ObjectObtentionGUI, "objectName", "Inv_Coffee");
			ObjectObtentionGUI screen = ScreenOf<ObjectObtentionGUI>(GUIManager.GUIType.ObjectObtentionGUI);
			Assert.True(Part(screen, "Cont_object/Inv_Coffee").activeSelf);
			Assert.False(Part(screen, "Cont_object/Inv_Donut").activeSelf);
			Assert.Equal("Coffee", Text(screen, "Cont_Txt"));
			if (key == KeyCode.None)
				ClickGui(Part(screen, "Cont_Obtention_Obj"));
			else
				PressKey(key);
			Assert.False(Shown(GUIManager.GUIType.ObjectObtentionGUI));
		}
	}

	[Fact]
	public void TheUnlockScreenRotatesItsImagesAndItsPurchaseIsRefusedUnpaid()
	{
		new GameObject("InAppPurchase").AddComponent<InAppPurchase>();
		LoadMenus(MenuScheduler.MenuState.UnlockScreen);
		UnlockGUI unlock = ScreenOf<UnlockGUI>(GUIManager.GUIType.UnlockGUI);
		Assert.True(Part(unlock, "Cont_Images/01").activeSelf);
		Assert.Equal("Four worlds to sneak through.", Text(unlock, "Texte"));
		// After 4.1 seconds the rotation has replaced image 01 with image 02.
		Scene.Run(4.1f);
		Assert.True(Part(unlock, "Cont_Images/02").activeSelf);
		Assert.False(Part(unlock, "Cont_Images/01").activeSelf);

		// The button is invoked directly. Escape then leaves the profile locked because nothing
		// was paid, and a second Escape returns to the main menu.
		unlock.OnButton("Bouton");
		PressKey(KeyCode.Escape);
		Assert.False(StaticSave.IsUnlocked());
		PressKey(KeyCode.Escape);
		Scene.Run(0.3f);
		Assert.True(Shown(GUIManager.GUIType.MainMenuGUI));
	}

	[Fact]
	public void TheUnlockScreenShowsTheErrorWhenBillingIsNotReady()
	{
		// A disabled InAppPurchase makes the button show the store error popup instead.
		new GameObject("InAppPurchase").AddComponent<InAppPurchase>().enabled = false;
		LoadMenus(MenuScheduler.MenuState.UnlockScreen);
		UnlockGUI unlock = ScreenOf<UnlockGUI>(GUIManager.GUIType.UnlockGUI);

		unlock.OnButton("Bouton");
		Assert.True(Shown(GUIManager.GUIType.PopUpGUI));
		Assert.Equal("The store cannot be reached.", Text(Gui.GetScreen(GUIManager.GUIType.PopUpGUI), "Cont_txt_Infos"));
		PressKey(KeyCode.Escape);
		Assert.False(Shown(GUIManager.GUIType.PopUpGUI));
		PressKey(KeyCode.Escape);
		Scene.Run(0.3f);
		Assert.True(Shown(GUIManager.GUIType.MainMenuGUI));
	}

	[Fact]
	public void TheSplashScreenIsShownCentred()
	{
		LoadMenus(MenuScheduler.MenuState.MainMenu);
		Post("OnDisplayScreen", "screenID", GUIManager.GUIType.SplashScreenGUI);
		GUIScreen splash = Gui.GetScreen(GUIManager.GUIType.SplashScreenGUI);
		Assert.True(splash.gameObject.activeSelf);
		// The splash is placed under the "MiddleCenter" anchor, exactly at the GUIManager's
		// position.
		Assert.Equal("MiddleCenter", splash.transform.parent.name);
		Assert.Equal(Gui.transform.position, splash.transform.position);
	}
}
