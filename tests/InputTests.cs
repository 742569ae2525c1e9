/*
 * Tests for input dispatch and the camera. These cover the order in which InputScheduler calls its
 * listeners, scrolling the camera and snapping it back to Perso, and an Escape taken by the GUI
 * blocking a click on the level in the same frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputTests : TestLevel
{
	/// <summary>
	/// A listener that appends its priority to a shared list on each call, then returns m_Pass.
	/// </summary>
	class RecordingListener : IInputListener
	{
		public int m_Priority;
		public bool m_Pass;
		public List<int> m_Calls;

		public int GetPriority() { return m_Priority; }
		public void Register() { }
		public bool ProcessInput() { m_Calls.Add(m_Priority); return m_Pass; }
	}

	[Fact]
	public void SchedulerCallsListenersByPriorityAndStopsAtTheFirstThatConsumes()
	{
		InputScheduler scheduler = new GameObject("Main").AddComponent<InputScheduler>();
		List<int> calls = new List<int>();
		// Listeners are registered out of order. Only the priority-2 listener returns false.
		foreach (int priority in new[] { 3, 0, 2, 1 })
			scheduler.RegisterListener(new RecordingListener { m_Priority = priority, m_Pass = priority != 2, m_Calls = calls });

		Scene.Frame(1.0f / 60);

		// Listeners are called by ascending priority. The false return from priority 2 ends the
		// round, so priority 3 is never called.
		Assert.Equal(new[] { 0, 1, 2 }, calls);
	}

	[Fact]
	public void CameraKeysScrollTheCameraAndTeleportBringsItBackOverPerso()
	{
		LoadLevel();
		Transform camera = Camera.main.transform;
		float x = camera.position.x;
		PressKey(KeyCode.D);
		Assert.True(camera.position.x > x);
		// Return brings the camera's x and y back onto Perso's. The depth is left out of the
		// comparison by the Vector2 casts.
		PressKey(KeyCode.Return);
		Assert.Equal((Vector2)Perso.transform.position, (Vector2)camera.position);
	}

	[Fact]
	public void EscapeTakenByTheGuiKeepsTheSameFramesClickFromTheGrid()
	{
		LoadLevel();
		Vector3 start = Perso.transform.position;

		// The key and the world click are both set before any frame runs. Escape opens the pause,
		// and Perso must not walk toward the click during the next second.
		Input.PressKey(KeyCode.Escape);
		ClickWorld(new Vector3(128, 64, 0));
		Scene.Run(1);

		Assert.Equal(start, Perso.transform.position);
		Assert.True(GameObject.Find("Main").GetComponent<GameManager>().IsPaused());
	}
}
