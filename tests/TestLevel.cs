using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and saved settings, with the example's scenes registered.
/// </summary>
public abstract class TestLevel
{
	protected TestLevel()
	{
		// Each test process gets its own settings file. Tests inside one assembly run one at a
		// time, as declared above, because engine and scene state are shared.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt"));
		// Reload first so that DeleteAll clears this process's file rather than whatever was
		// loaded before.
		PlayerPrefs.Reload();
		PlayerPrefs.DeleteAll();
		// The engine is cleared before the scenes are registered again, so every test starts with
		// the same registry.
		Scene.Reset();
		Scenes.Register();
	}

	/// <summary>Loads world 1 level 1 of the example, with what "extra" adds to its floor, and starts it</summary>
	protected static Floor LoadLevel(Action<Floor> extra = null)
	{
		// The builder closes over "extra", so each call registers the level again with that test's
		// additions.
		Scene.Register("ExWorld1_Lvl1", () => Scenes.BuildLevel(extra));
		Application.LoadLevel("ExWorld1_Lvl1");
		// 0.1 s lets the level's start-up run before the floor is inspected.
		Scene.Run(0.1f);
		return ((Floor[])UnityEngine.Object.FindObjectsOfType(typeof(Floor)))[0];
	}

	protected static T Find<T>(string path) where T : class
	{
		return GameObject.Find(path).GetComponent<T>();
	}

	protected static MovingObject Perso
	{
		get { return Find<MovingObject>("Perso"); }
	}

	/// <summary>Clicks a point of the level, as the camera sees it</summary>
	protected static void ClickWorld(Vector3 world)
	{
		Vector3 camera = Camera.main.transform.position;
		// The camera centre maps to the screen centre at one unit per pixel: on a 640 by 480
		// screen with the camera at (100, 50), world (110, 60) is clicked at (330, 250).
		Input.Click(new Vector3(world.x - camera.x + Screen.width / 2, world.y - camera.y + Screen.height / 2, 0));
		Scene.Frame(1.0f / 60);
	}

	/// <summary>Clicks a GUI object, placed from the screen centre</summary>
	protected static void ClickGui(GameObject target)
	{
		// The GUI manager's position is taken as the screen centre.
		Vector3 offset = target.transform.position - Gui.transform.position;
		Input.Click(new Vector3(offset.x + Screen.width / 2, offset.y + Screen.height / 2, 0));
		Scene.Frame(1.0f / 60);
	}

	protected static void PressKey(KeyCode key)
	{
		Input.PressKey(key);
		Scene.Frame(1.0f / 60);
	}

	/// <summary>A character from its prefab, in the player layer of the floor</summary>
	protected static GameObject AddPNJ(Floor floor, string name, Vector3 position)
	{
		GameObject pnj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PNJ"));
		pnj.name = name;
		pnj.transform.parent = floor.transform.Find("PlayerLayer");
		pnj.transform.position = position;
		return pnj;
	}

	/// <summary>A second floor on the board, with its grid's cursor</summary>
	protected static Floor SecondFloor(Floor floor)
	{
		Floor other = Floor.Create(floor.transform.parent.GetComponent<Board>());
		// Create is handed the board but leaves the parent to be set here.
		other.transform.parent = floor.transform.parent;
		other.name = "Floor2";
		GameObject cursor = Scenes.Child(other, "GroundLayer", "Cursor2", Vector3.zero);
		cursor.AddComponent<Item>();
		other.GetComponentInChildren<Grid>().m_Cursor = cursor;
		return other;
	}

	protected static GUIManager Gui
	{
		get { return (GUIManager)UnityEngine.Object.FindObjectOfType(typeof(GUIManager)); }
	}

	protected static T ScreenOf<T>(GUIManager.GUIType type) where T : GUIScreen
	{
		return (T)Gui.GetScreen(type);
	}

	protected static bool Shown(GUIManager.GUIType type)
	{
		return Gui.GetShownScreens().Contains(Gui.GetScreen(type));
	}

	protected static GameObject Part(GUIScreen screen, string path)
	{
		return screen.transform.Find(path).gameObject;
	}

	protected static string Text(GUIScreen screen, string path)
	{
		return screen.transform.Find(path).GetComponentsInChildren<tk2dTextMesh>()[0].committedText;
	}

	/// <summary>A recorder on Main of the given notifications</summary>
	protected static MessageRecorder Listen(params string[] notifications)
	{
		MessageRecorder recorder = GameObject.Find("Main").AddComponent<MessageRecorder>();
		foreach (string notification in notifications)
			NotificationCenter.DefaultCenter.AddObserver(recorder, notification);
		return recorder;
	}

	protected static void Post(string notification, params object[] keysAndValues)
	{
		Hashtable data = new Hashtable();
		// Arguments alternate key and value. An odd count throws on the last key, and a repeated
		// key throws in Hashtable.Add.
		for (int i = 0; i < keysAndValues.Length; i += 2)
			data.Add(keysAndValues[i], keysAndValues[i + 1]);
		// Notifications are posted with no sender.
		NotificationCenter.DefaultCenter.PostNotification(null, notification, data);
	}
}
