/*
 * Runs a text-driven session over one scene. Main registers the scenes, creates the billing
 * object, loads the scene named by the first argument, runs it for 0.1 s, and prints a snapshot of
 * the state. It then reads one command per line from standard input. Each command that acts on the
 * game advances time and prints only the state lines that are new or changed, followed by "<key>
 * gone" for each entry that vanished. Every printed batch ends with a "." line. Malformed or
 * unknown commands print the help text and print no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host: registers the scenes, starts the billing once, loads a level (or the scene named on the command line),
/// then runs the commands read from standard input and prints what changed after each.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		new GameObject("InAppPurchase").AddComponent<InAppPurchase>();
		// With no argument the default scene is "ExWorld1_Lvl1", one of the names Scenes.Register
		// builds.
		Application.LoadLevel(args.Length > 0 ? args[0] : "ExWorld1_Lvl1");
		// Advances 0.1 s before the first snapshot, so the printed state comes after the objects'
		// start-up. For example, DynamicSave only takes its first save in an Update.
		Scene.Run(0.1f);
		Dictionary<string, string> state = State();
		Print(state.Values);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// RemoveEmptyEntries drops the empty words that repeated spaces would make. A blank
			// line yields zero words and is skipped without any output.
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			switch (words[0])
			{
				case "quit":
					return;
				case "state":
					Print(State().Values);
					continue;
				case "key":
					KeyCode key;
					// A missing or unparsable argument falls through to the help text.
					// Enum.TryParse is case sensitive here and also accepts a numeric value, so
					// "key 32" parses as well as a KeyCode name.
					if (words.Length < 2 || !Enum.TryParse(words[1], out key))
						goto default;
					Input.PressKey(key);
					// A single 1/60 s frame lets the scene handle the press before the state is
					// compared.
					Scene.Frame(1.0f / 60);
					break;
				case "click":
					float x, y;
					if (words.Length < 3 || !Number(words[1], out x) || !Number(words[2], out y))
						goto default;
					Input.Click(new Vector3(x, y, 0));
					Scene.Frame(1.0f / 60);
					break;
				case "clickon":
					if (words.Length < 2)
						goto default;
					GameObject target = GameObject.Find(words[1]);
					// An unknown path prints a message, and continue skips the diff, since nothing
					// ran.
					if (target == null) { Console.WriteLine("no object " + words[1]); continue; }
					Input.Click(ScreenPoint(target));
					Scene.Frame(1.0f / 60);
					break;
				case "wait":
					float seconds;
					if (words.Length < 2 || !Number(words[1], out seconds))
						goto default;
					Scene.Run(seconds);
					break;
				case "show":
					GUIManager.GUIType type;
					if (words.Length < 2 || !Enum.TryParse(words[1], out type))
						goto default;
					System.Collections.Hashtable data = new System.Collections.Hashtable();
					data.Add("screenID", type);
					// Posts the same notification LevelStart uses, here with a null sender, so
					// GUIManager.Display receives it like any other request.
					NotificationCenter.DefaultCenter.PostNotification(null, "OnDisplayScreen", data);
					Scene.Frame(1.0f / 60);
					break;
				case "load":
					if (words.Length < 2)
						goto default;
					Application.LoadLevel(words[1]);
					Scene.Frame(1.0f / 60);
					break;
				default:
					Console.WriteLine("commands: key K, click X Y, clickon PATH, wait S, show GUITYPE, load SCENE, state, quit");
					continue;
			}
			// Diffs by key. For example, if only Perso moved, only the "player ..." line prints.
			// If Perso disappears, "player gone" prints, plus one line per object key that
			// vanished.
			Dictionary<string, string> next = State();
			Print(next.Where(pair => !state.ContainsKey(pair.Key) || state[pair.Key] != pair.Value).Select(pair => pair.Value)
				.Concat(state.Keys.Where(name => !next.ContainsKey(name)).Select(name => name + " gone")));
			state = next;
		}
	}

	static bool Number(string text, out float number)
	{
		// Uses the invariant culture, so "1.5" parses whatever the machine's locale.
		// NumberStyles.Float allows a sign, a decimal point and an exponent, but no thousands
		// separators.
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
	}

	static void Print(IEnumerable<string> lines)
	{
		foreach (string line in lines)
			Console.WriteLine(line);
		// The terminator is printed even when nothing changed, so each command's output has a
		// clear end.
		Console.WriteLine(".");
	}

	/// <summary>Where to click an object: GUI objects are placed from the screen centre, the others seen by the camera</summary>
	static Vector3 ScreenPoint(GameObject target)
	{
		// Integer halves of the screen size, e.g. 640×480 gives (320, 240). The target's offset
		// from a reference transform is added to this centre. Example with the Main object at
		// (320, 240, -100) as BuildMain places it: a door at (320, 320) gives offset (0, 80), so
		// the click lands at (320, 320).
		Vector3 center = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		GUIManager gui = (GUIManager)UnityEngine.Object.FindObjectOfType(typeof(GUIManager));
		Transform reference = IsUnder<GUIScreen>(target) ? gui.transform : Camera.main.transform;
		Vector3 offset = target.transform.position - reference.position;
		return new Vector3(offset.x, offset.y, 0) + center;
	}

	static bool IsUnder<T>(GameObject go) where T : class
	{
		// Starts at the object itself and then walks each parent up to the root, so a GUIScreen on
		// the target itself also counts.
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.GetComponent<T>() != null) return true;
		return false;
	}

	/// <summary>
	/// Builds one line per stable key ("scene", "player", "object NAME", "screens", "inventory"),
	/// so Main can compare two snapshots key by key. Objects are listed only while Perso exists.
	/// Screens are listed newest first. The inventory line shows slots 0 to 2, with " x3" added for
	/// a count of 3.
	/// </summary>
	static Dictionary<string, string> State()
	{
		Dictionary<string, string> state = new Dictionary<string, string>();
		state["scene"] = "scene " + Application.loadedLevelName;
		GameObject perso = GameObject.Find("Perso");
		if (perso != null)
		{
			MovingObject player = perso.GetComponent<MovingObject>();
			Grid grid = player.GetGrid();
			state["player"] = "player cell " + (grid != null ? grid.WorldToGrid(perso.transform.position).ToString() : "-") + " position " + perso.transform.position
				+ " floor " + (player.m_CurrentFloor != null ? player.m_CurrentFloor.name : "-") + " hidden " + player.GetHiddenMode()
				+ " animation " + perso.GetComponent<tk2dAnimatedSprite>().CurrentClip.name;
			// Keys are built from names, so two interactive objects with the same name share one
			// entry, and the one enumerated last wins.
			foreach (InteractiveObject obj in (InteractiveObject[])UnityEngine.Object.FindObjectsOfType(typeof(InteractiveObject)))
				state["object " + obj.name] = "object " + obj.name + " at " + obj.transform.position + (obj.renderer != null && !obj.renderer.enabled ? " hidden" : "");
		}
		GUIManager gui = (GUIManager)UnityEngine.Object.FindObjectOfType(typeof(GUIManager));
		if (gui != null)
			state["screens"] = "screens " + string.Join(", ", gui.GetShownScreens().Select(s => s.name));
		Inventory inventory = (Inventory)UnityEngine.Object.FindObjectOfType(typeof(Inventory));
		if (inventory != null)
			state["inventory"] = "inventory " + string.Join(", ", Enumerable.Range(0, 3).Select(i => inventory.GetItem(i)).Select(item => item.m_Name + (item.m_Count > 1 ? " x" + item.m_Count : "")));
		return state;
	}
}
