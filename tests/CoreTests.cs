/*
 * Tests input, saving and unlocking. The cases cover key rebinding, clicks and touch drags through
 * InputWrapper; the DynamicSave snapshot that a game over restores while a retry returns to the
 * level start; purchases through Unibiller; and profile progress read back after
 * PlayerPrefs.Reload. Most tests load a level first, but the purchase, level-finish and percentage
 * tests work on their own objects.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class CoreTests : TestLevel
{
	[Fact]
	public void InputWrapperAnswersToTheReboundKeyTheMouseAndTouchDrags()
	{
		// The action key is rebound to F, so E no longer counts as the interaction key.
		StaticSave.SetKey(InputWrapper.KeyType.KEY_ACTION, KeyCode.F);
		InputWrapper wrapper = InputWrapper.Wrapper;

		Input.PressKey(KeyCode.E);
		Assert.False(wrapper.GetInteractionKeyDown());
		Input.PressKey(KeyCode.F);
		Assert.True(wrapper.GetInteractionKeyDown());
		Input.Click(new Vector3(100, 200, 0));
		Assert.True(wrapper.GetMouseClic());
		Assert.Equal(new Vector3(100, 200, 0), wrapper.GetMousePosition());
		// A click counts for a single frame only.
		Scene.Frame(1.0f / 60);
		Assert.False(wrapper.GetMouseClic());

		Input.SetTouches(new Touch { phase = TouchPhase.Began });
		Scene.Frame(1.0f / 60);
		// A 10-unit drag reported over 1/30 s, read in a 1/60 s frame, must give a displacement of
		// 5, and ending the touch resets it to zero.
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10, 0), deltaTime = 1.0f / 30 });
		Scene.Frame(1.0f / 60);
		Assert.Equal(new Vector2(5, 0), wrapper.GetMouseDisplacement());
		Input.SetTouches(new Touch { phase = TouchPhase.Ended });
		Scene.Frame(1.0f / 60);
		Assert.Equal(Vector2.zero, wrapper.GetMouseDisplacement());
	}

	[Fact]
	public void RetryPutsTheLevelBackToItsStartAndGameOverToTheSavedState()
	{
		LoadLevel();
		DynamicSave save = GameObject.Find("Main").GetComponent<DynamicSave>();
		ClickWorld(new Vector3(320, 384, 0));
		Scene.Run(4);
		Assert.Equal(new Vector2(320, 384), (Vector2)Perso.transform.position);
		// The save is taken at (320, 384), before Perso moves on and hides in a box.
		save.SaveState();
		ClickWorld(new Vector3(448, 384, 0));
		Scene.Run(2);
		Post("OnInventoryItemClicked", "itemName", "Inv_Box");
		Assert.True(Perso.IsHiddenInBox());

		Post("OnGameOver");
		Assert.Equal(new Vector2(320, 384), (Vector2)Perso.transform.position);
		Assert.False(Perso.IsHiddenInBox());

		// Retry from the pause menu, the mouse resting over its next entry
		Input.mousePosition = new Vector3(640, 504, 0);
		// Return picks the menu entry. After 0.6 s the menu is closed and Perso is at the level
		// start, not at the saved spot.
		PressKey(KeyCode.Escape);
		PressKey(KeyCode.Return);
		Scene.Run(0.6f);
		Assert.False(Shown(GUIManager.GUIType.PauseGUI));
		Assert.Equal(new Vector2(64, 64), (Vector2)Perso.transform.position);
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());
	}

	[Fact]
	public void TheInventoryIsEmptiedByARetryAndGivenBackAsSavedByAGameOver()
	{
		LoadLevel();
		Inventory inventory = GameObject.Find("Main").GetComponent<Inventory>();
		// Only the box is in the saved state, so a game over drops the newspaper. A retry then
		// empties slot 0 and hides the first item button of the inventory screen.
		Post("OnAddItemToInventory", "itemName", "Inv_Box");
		GameObject.Find("Main").GetComponent<DynamicSave>().SaveState();
		Post("OnAddItemToInventory", "itemName", "Inv_Newspaper");

		Post("OnGameOver");
		Assert.Equal("Inv_Box", inventory.GetItem(0).m_Name);
		Assert.Equal("None", inventory.GetItem(1).m_Name);
		Post("OnRetryLevel");
		Assert.Equal("None", inventory.GetItem(0).m_Name);
		Assert.False(Part(ScreenOf<InventoryGUI>(GUIManager.GUIType.InventoryGUI), "Cont_Bt_Obj_1").activeSelf);
	}

	[Fact]
	public void PurchaseFailsUnpaidAndOnlyACompletedOneUnlocksUntilRefunded()
	{
		// One frame after the component is created, the biller is ready.
		InAppPurchase purchase = new GameObject("InAppPurchase").AddComponent<InAppPurchase>();
		Scene.Frame(1.0f / 60);
		Assert.True(purchase.IsInitialized());

		// An unpaid purchase leaves the game locked, and only the completed one unlocks it. The
		// reload shows that the unlock was written to PlayerPrefs.
		purchase.UnlockFullGame();
		Assert.False(purchase.IsFullGameUnlocked());

		Unibiller.CompletePurchaseForTest(Unibiller.AllPurchasableItems[0]);
		PlayerPrefs.Reload();
		Assert.True(StaticSave.IsUnlocked());
		Assert.True(purchase.IsFullGameUnlocked());
		// After the flag is cleared by hand, a restore sets it again.
		StaticSave.SetUnlocked(false);
		Unibiller.RestoreForTest();
		Assert.True(StaticSave.IsUnlocked());

		Unibiller.RefundForTest(Unibiller.AllPurchasableItems[0]);
		PlayerPrefs.Reload();
		Assert.False(purchase.IsFullGameUnlocked());
	}

	[Fact]
	public void FinishingALevelUnlocksTheNextOneAcrossWorlds()
	{
		// Finishing world 1, level 5 unlocks world index 1, level 0 and marks index (0, 4)
		// finished, so both indexes count from 0.
		Scene.Register("ExWorld1_Lvl5", () => Scenes.BuildLevel(null));
		Application.LoadLevel("ExWorld1_Lvl5");
		Profile profile = StaticSave.GetCurrentProfile();
		Assert.False(profile.IsLevelUnlocked(1, 0));

		Post("OnLevelFinished");

		PlayerPrefs.Reload();
		Assert.True(profile.IsLevelUnlocked(1, 0));
		Assert.True(profile.IsLevelFinished(0, 4));
	}

	[Fact]
	public void PercentagesCountLevelsToysAndBanks()
	{
		Profile profile = StaticSave.GetCurrentProfile();
		profile.SetLevelFinished(1, 0);
		profile.SetToyFound(2, 1);
		profile.SetBankOpened(2, 4);
		profile.SetToyFound(4, 4);

		// Three of the thirteen items counted for world 1 are done, and 300 / 13 gives 23 in
		// integer division. For toys, 2 found out of 16 gives 200 / 16 = 12, with the half
		// dropped.
		Assert.Equal(3 * 100 / 13, profile.GetWorldPercentage(1));
		Assert.Equal(0, profile.GetWorldPercentage(0));
		Assert.Equal(2 * 100 / 16, profile.GetToysPercentage());
	}
}
