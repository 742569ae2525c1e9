/*
 * Tests how characters move, hide, react and animate on a level built by the TestLevel base. Each
 * test loads the level and may add a guard, another character or a second floor through the
 * callback it passes to LoadLevel. It then drives the level with world clicks, posted
 * notifications and direct calls on MovingObject. Time moves only through Scene.Frame, one step of
 * the given length, and Scene.Run, so every check reads the state after a known amount of
 * simulated time. Results are read from the sprite's clip name, the character's grid cell, its
 * hidden mode and the guard's VisionCone, while MessageRecorder keeps the order of the messages
 * received.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Records the messages that MovingObject sends to its character</summary>
public class MessageRecorder : MonoBehaviour
{
	/// <summary>
	/// Each handler adds its own name, except the two that take a notification, which add its
	/// "event" or "itemName" entry instead, so a test can compare the whole list as a sequence of
	/// strings.
	/// </summary>
	public List<string> m_Messages = new List<string>();
	void ArrivedInToilet() { m_Messages.Add("ArrivedInToilet"); }
	void StartEatDonut() { m_Messages.Add("StartEatDonut"); }
	void ArrivedAtPanel() { m_Messages.Add("ArrivedAtPanel"); }
	void ObjectArrived() { m_Messages.Add("ObjectArrived"); }
	void OnCutsceneEvent(NotificationCenter.Notification notif) { m_Messages.Add((string)notif.data["event"]); }
	void OnBoxLoaded() { m_Messages.Add("OnBoxLoaded"); }
	void OnBoxUnLoaded() { m_Messages.Add("OnBoxUnLoaded"); }
	void OnEnableInventory() { m_Messages.Add("OnEnableInventory"); }
	void OnInventoryItemClicked(NotificationCenter.Notification notif) { m_Messages.Add((string)notif.data["itemName"]); }
	void OnBreakElectricalPanel() { m_Messages.Add("OnBreakElectricalPanel"); }
	void OnBrokenComputerUsed() { m_Messages.Add("OnBrokenComputerUsed"); }
	void OnBrokenPhotocopierUsed() { m_Messages.Add("OnBrokenPhotocopierUsed"); }
	void OnConveyorBeltAlarm() { m_Messages.Add("OnConveyorBeltAlarm"); }
	void OnServerDestroyed() { m_Messages.Add("OnServerDestroyed"); }
	void OnActivateSmoke() { m_Messages.Add("OnActivateSmoke"); }
	void OnDeActivateSmoke() { m_Messages.Add("OnDeActivateSmoke"); }
	void OnMovingObjectRemoved() { m_Messages.Add("OnMovingObjectRemoved"); }
	void OnRetryLevel() { m_Messages.Add("OnRetryLevel"); }
}

public class CharacterTests : TestLevel
{
	/// <summary>
	/// The clip name carries the facing as a suffix, such as Stand_045 for a guard whose GetAngle
	/// is 45, so one string checks both the animation and the direction.
	/// </summary>
	static string Clip(MovingObject obj)
	{
		return obj.GetComponent<tk2dAnimatedSprite>().CurrentClip.name;
	}

	/// <summary>
	/// The position is read in cells of the character's own grid, and cells are 32 units here, so
	/// world (320, 64) is cell (10, 2).
	/// </summary>
	static Vector2 Cell(MovingObject obj)
	{
		return obj.GetGrid().WorldToGrid(obj.transform.position);
	}

	[Fact]
	public void AClickOnTheFloorWalksPersoAroundTheWallThenItStands()
	{
		LoadLevel();
		ClickWorld(new Vector3(320, 64, 0));
		// One frame is enough for the run clip to start and for the cursor object to appear.
		Scene.Frame(1.0f / 60);
		Assert.StartsWith("Run_", Clip(Perso));
		Assert.True(GameObject.Find("Cursor") != null);

		// Both ends of the path are on row 2, and row 7 starts at y 224, so a highest y of 224 or
		// more shows that the path climbed round rather than going straight.
		float highest = 0;
		// At most 300 frames of 1/60 s, five simulated seconds, so a move that never ends fails
		// the cell check instead of hanging the test.
		for (int i = 0; i < 300 && Perso.IsMoving(); ++i)
		{
			Scene.Frame(1.0f / 60);
			highest = Mathf.Max(highest, Perso.transform.position.y);
		}

		Assert.Equal(new Vector2(10, 2), Cell(Perso));
		Assert.True(highest >= 7 * 32, "the path goes round the wall at column 6");
		Assert.Equal("Stand-01_000", Clip(Perso));
		Assert.True(GameObject.Find("Cursor") == null);

		// A click on Perso's own cell must neither move it nor start a run clip.
		ClickWorld(Perso.transform.position);
		Scene.Run(0.5f);
		Assert.Equal(new Vector2(10, 2), Cell(Perso));
		Assert.Equal("Stand-01_000", Clip(Perso));
	}

	[Fact]
	public void AClickOnAWallOrOnAnotherFloorDoesNotMovePerso()
	{
		// The callback sets other while LoadLevel runs, so it already holds the second floor when
		// the next line reads it.
		Floor other = null;
		LoadLevel(floor => AddPNJ(other = SecondFloor(floor), "Guard", new Vector3(192, 128, 0)));
		// The guard added on the second floor must use that floor's grid, not the one Perso walks
		// on.
		Assert.Same(other.GetComponentInChildren<Grid>(), Find<MovingObject>("Guard").GetGrid());

		// (6, 2) is a wall of the player's floor and free on the other floor
		ClickWorld(new Vector3(192, 64, 0));
		Scene.Run(1);
		// Perso stays on its start cell (2, 2), and the click did not mark the cell on the other
		// floor either.
		Assert.Equal(new Vector2(2, 2), Cell(Perso));
		Assert.True(other.GetComponentInChildren<Grid>().IsFree(6, 2));
	}

	[Fact]
	public void NewspaperAndBoxHidePersoAndABoxWalkIsSlower()
	{
		LoadLevel();
		// Using the newspaper item once hides Perso and blocks movement, and using it again brings
		// Perso out.
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Assert.Equal(MovingObject.HiddenMode.Newspaper, Perso.GetHiddenMode());
		Assert.False(Perso.CanMove());
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Run(1);
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());
		Assert.True(Perso.CanMove());

		ClickWorld(new Vector3(64, 192, 0));
		Scene.Run(0.5f);
		// This is how far Perso runs upward from y 64 in half a second, the baseline for the
		// slower box walk.
		float runDistance = Perso.transform.position.y - 64;
		// A game over and then a retry put the level back to its start before the box is tried.
		Post("OnGameOver");
		Post("OnRetryLevel");

		Post("OnInventoryItemClicked", "itemName", "Inv_Box");
		Assert.Equal(MovingObject.HiddenMode.Box, Perso.GetHiddenMode());
		ClickWorld(new Vector3(64, 192, 0));
		Scene.Run(0.5f);
		// While walking, Perso is not counted as hidden in the box and plays a Walk-Carton clip.
		// Covering less than 60% of the running distance in the same half second shows the slower
		// pace.
		Assert.Equal(MovingObject.HiddenMode.None, Perso.GetHiddenMode());
		Assert.StartsWith("Walk-Carton_", Clip(Perso));
		Assert.True(Perso.transform.position.y - 64 < runDistance * 0.6f);
		Scene.Run(2);
		// Once the walk ends Perso is hidden in the box again, and using the box item takes it
		// off.
		Assert.Equal(MovingObject.HiddenMode.Box, Perso.GetHiddenMode());
		Post("OnInventoryItemClicked", "itemName", "Inv_Box");
		Assert.False(Perso.IsHiddenInBox());
	}

	[Fact]
	public void AGuardThatSeesPersoBecomesSuspiciousTurnsAndEndsTheGame()
	{
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(192, 256, 0)));
		MovingObject guard = Find<MovingObject>("Guard");
		VisionCone cone = guard.GetComponent<VisionCone>();
		// The click leads away from the guard, so after 0.2 s Perso has still not been seen.
		ClickWorld(new Vector3(320, 224, 0));
		Scene.Run(0.2f);
		Assert.False(cone.IsSuspicious());

		// Perso is moved straight into view. On the next frame the guard is suspicious, stops and
		// turns to 45 degrees, with the matching Stand_045 clip.
		Perso.transform.position = new Vector3(160, 192, 0);
		Scene.Frame(1.0f / 60);
		Assert.True(cone.IsSuspicious());
		Assert.True(guard.IsStopped());
		Assert.Equal("Stand_045", Clip(guard));
		Assert.Equal(45, guard.GetAngle());
		// Two seconds later Perso is back on its start cell, so the game has been reset and the
		// suspicion is gone.
		Scene.Run(2);
		Assert.Equal(new Vector2(2, 2), Cell(Perso));
		Assert.False(cone.IsSuspicious());
	}

	[Fact]
	public void AHiddenPersoIsNotSeenAndTheSuspicionEndsWhenLost()
	{
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(64, 160, 0)));
		VisionCone cone = Find<VisionCone>("Guard");
		// Perso stands in front of the guard but hidden behind the newspaper, and stays unseen for
		// two seconds.
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Run(2);
		Assert.False(cone.IsSuspicious());

		// Putting the paper down is noticed within one frame. Hiding in the box ends the suspicion
		// on the next frame, and the guard goes back to Stand_000.
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Frame(1.0f / 60);
		Assert.True(cone.IsSuspicious());
		Post("OnInventoryItemClicked", "itemName", "Inv_Box");
		Scene.Frame(1.0f / 60);
		Assert.False(cone.IsSuspicious());
		Assert.Equal("Stand_000", Clip(Find<MovingObject>("Guard")));
	}

	[Fact]
	public void ACharacterSurprisedInTheDarkThatGetsSuspiciousWalksOnOnceTheLightIsBack()
	{
		LoadLevel(floor => AddPNJ(floor, "Employee", new Vector3(64, 224, 0)));
		MovingObject employee = Find<MovingObject>("Employee");
		// Perso hides first, so the employee can be sent to (64, 160) without seeing it on the
		// way.
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Frame(1.0f / 60);
		employee.CutsceneMoveCharacter(new Vector3(64, 160, 0), "EmployeeThere");
		Scene.Frame(1.0f / 60);
		// The darkness starts while the employee is walking and leaves it standing.
		Post("OnActivateDarkness");
		Assert.Equal("Stand_000", Clip(employee));

		// Perso shows itself in the dark and the employee becomes suspicious. After Perso hides
		// again, the light's return sets the employee walking.
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Frame(1.0f / 60);
		Assert.True(employee.GetComponent<VisionCone>().IsSuspicious());
		Post("OnInventoryItemClicked", "itemName", "Inv_Newspaper");
		Scene.Frame(1.0f / 60);
		Post("OnDeActivateDarkness");
		Assert.Equal("Walk_000", Clip(employee));
	}

	[Fact]
	public void ProjectileAndBookHitsStopTheCharacterUntilItRecovers()
	{
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(512, 64, 0)));
		MovingObject guard = Find<MovingObject>("Guard");

		// A projectile from 90 degrees stops the guard and plays Character_Pop. After 1.2 s the
		// guard stands facing 90, and after 2.2 s more it is free again and faces 0.
		guard.HitByProjectile(90);
		Assert.True(guard.IsStopped());
		Assert.Equal("Character_Pop", guard.animation.playingClip);
		Scene.Run(1.2f);
		Assert.Equal("Stand_090", Clip(guard));
		Assert.Equal(90, guard.GetAngle());
		Scene.Run(2.2f);
		Assert.False(guard.IsStopped());
		Assert.Equal("Stand_000", Clip(guard));

		// A book hit plays Hit and then Hit-Stand while KnockOut keeps the guard dizzy and
		// stopped. Three more seconds end both.
		guard.HitByBook();
		Assert.Equal("Hit_000", Clip(guard));
		Scene.Run(1);
		Assert.Equal("Hit-Stand_000", Clip(guard));
		Assert.True(guard.GetComponent<KnockOut>().IsDizzy());
		Assert.True(guard.IsStopped());
		Scene.Run(3);
		Assert.False(guard.GetComponent<KnockOut>().IsDizzy());
		Assert.False(guard.IsStopped());
		Assert.Equal("Stand_000", Clip(guard));
	}

	[Fact]
	public void AKnockedOutCharacterStaysDownThroughAGameOverAndWakesOnARetry()
	{
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(544, 64, 0)));
		MovingObject guard = Find<MovingObject>("Guard");
		// The guard is moved off its start at (544, 64), so the retry below can be seen to put it
		// back.
		guard.transform.position = new Vector3(544, 160, 0);
		guard.HitByBook();
		Scene.Run(1);

		// In front of the dizzy guard, long enough for a game over
		Perso.transform.position = new Vector3(544, 128, 0);
		// Perso is still where it was put, so standing before a dizzy guard did not end the game.
		Scene.Run(1.5f);
		Assert.Equal(new Vector2(544, 128), (Vector2)Perso.transform.position);

		// A game over keeps the guard dizzy and where it fell, and only the retry wakes it and
		// returns it to its start.
		Post("OnGameOver");
		Assert.True(guard.GetComponent<KnockOut>().IsDizzy());
		Assert.Equal(new Vector2(544, 160), (Vector2)guard.transform.position);
		Post("OnRetryLevel");
		Assert.False(guard.GetComponent<KnockOut>().IsDizzy());
		Assert.Equal(new Vector2(544, 64), (Vector2)guard.transform.position);
	}

	[Fact]
	public void ActionAnimationsStopPersoAndGiveBackMovingInteractionsAndInventory()
	{
		LoadLevel();
		MessageRecorder recorder = Listen("OnEnableInventory");
		// Each action is paired by index with the clip it must start in clips.
		System.Action<MovingObject>[] actions = {
			p => p.Push(true), p => p.PlayGenericAction(90), p => p.HitTrolley(), p => p.PlayShootAnimation(270),
			p => p.PlayHitAnimation(180), p => p.PlayBladeAnimation() };
		string[] clips = { "Push_000", "Action_090", "Push_000", "Shoot_090", "Hit_180", "Attack_000" };
		for (int i = 0; i < actions.Length; ++i)
		{
			recorder.m_Messages.Clear();
			actions[i](Perso);
			Assert.Equal(clips[i], Clip(Perso));
			// Only the first action, Push(true), may leave Perso free to move at once.
			Assert.False(Perso.CanMove() && i != 0, clips[i]);
			Scene.Run(1);
			// The two pushes, at indexes 0 and 2, skip the checks below, and the test gives
			// movement back by hand before the next action.
			if (i == 0 || i == 2)
			{
				Perso.EnableMovingAbility();
				continue;
			}
			Assert.True(Perso.CanMove(), clips[i]);
			Assert.Equal("Stand-01_000", Clip(Perso));
			// Each other action must also send OnEnableInventory, which the recorder from Listen
			// catches.
			Assert.Contains("OnEnableInventory", recorder.m_Messages);
		}
	}

	[Fact]
	public void MovesSendTheirArrivalMessages()
	{
		// The recorder sits on the guard itself, so it receives the messages sent to the guard.
		LoadLevel(floor => AddPNJ(floor, "Guard", new Vector3(512, 64, 0)).AddComponent<MessageRecorder>());
		MovingObject guard = Find<MovingObject>("Guard");
		MessageRecorder recorder = guard.GetComponent<MessageRecorder>();
		// The recorder also listens for OnCutsceneEvent, whose event entry is the name given to
		// CutsceneMoveCharacter, here GuardThere.
		NotificationCenter.DefaultCenter.AddObserver(recorder, "OnCutsceneEvent");
		Grid grid = guard.GetGrid();
		// The guard's cell is read on each call, so each path starts where the last move ended and
		// runs to column x on row 2.
		System.Func<int, GridPath> path = x => grid.ComputePathFinding(Cell(guard), new Vector2(x, 2));

		guard.MoveToToilet(path(17));
		Scene.Run(2);
		Assert.Equal("Sit-000-looking_000", Clip(guard));
		guard.MoveToElectricalPanel(path(15));
		Scene.Run(2);
		Assert.Equal("Action_180", Clip(guard));
		guard.CutsceneMoveCharacter(new Vector3(480, 64, 0), "GuardThere");
		Scene.Run(2);
		guard.MoveToDonut(path(17));
		Scene.Run(2);

		// Each of the four moves adds exactly one entry, in call order.
		Assert.Equal(new[] { "ArrivedInToilet", "ArrivedAtPanel", "GuardThere", "StartEatDonut" }, recorder.m_Messages);
	}

	[Fact]
	public void ALoadedCarrierPushesItsBoxTheWayItWalks()
	{
		LoadLevel(floor => AddPNJ(floor, "Carrier", new Vector3(512, 64, 0)).AddComponent<BoxCarrier>());
		MovingObject carrier = Find<MovingObject>("Carrier");
		NotificationCenter.DefaultCenter.PostNotification(carrier, "OnBoxLoaded");
		carrier.Move(carrier.GetGrid().ComputePathFinding(Cell(carrier), new Vector2(17, 3)));
		Scene.Frame(1.0f / 60);
		// The first step from cell (16, 2) toward (17, 3) shows the Push_135 clip, mirrored by an
		// x scale of -1.
		Assert.Equal("Push_135", Clip(carrier));
		Assert.Equal(-1, carrier.transform.localScale.x);
	}

	[Fact]
	public void CrawlAndChangeFloor()
	{
		Floor other = null;
		LoadLevel(floor => other = SecondFloor(floor));
		// Crawling plays a clip chosen by its angle, and EndCrawl goes back to the standing clip.
		// ChangeFloor then puts Perso on the other floor and its grid.
		Perso.Crawl(90);
		Assert.True(Perso.IsCrawling());
		Assert.Equal("Crawl_090", Clip(Perso));
		Perso.EndCrawl();
		Assert.Equal("Stand-01_000", Clip(Perso));

		Perso.ChangeFloor(other);
		Assert.Same(other, Perso.m_CurrentFloor);
		Assert.Same(other.GetComponentInChildren<Grid>(), Perso.GetGrid());
	}
}
