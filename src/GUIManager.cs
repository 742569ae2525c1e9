/*
 * Shows and hides the screens on request through notifications, and routes the input to them. Each
 * screen is loaded the first time from Resources "GUI/<type>" and cached by type. m_Order records
 * display order, and the shown screens are its active entries, newest first. Level-selection
 * parameters are kept in a static field until that screen is next displayed, so they survive a
 * scene load. A FadeGUI display starts a timer that posts "OnFadeOutStart" halfway through, hides
 * the fade at the end, and blocks input while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the screens, each made from its view in Resources/GUI the first time, and hands them the input:
/// keys to the shown screens (newest first), clicks and roll-overs on the items and buttons of the newest screen that has some, none during a fade.
/// <para> A collider on layer GUIButton is a button, on layer GUIInteractiveItem an item. </para>
/// </summary>
[AddComponentMenu("Scripts/GUI/GUIManager")]
public class GUIManager : MonoBehaviour, IInputListener
{
	public enum GUIType
	{
		MainMenuGUI, LevelSelectionGUI, PauseGUI, OptionsGUI, ToyGUI, SecretsGUI, ItemsGUI, IngameGUI, InventoryGUI,
		PopUpGUI, ObjectObtentionGUI, FadeGUI, UnlockGUI, IntroGUI, SplashScreenGUI, Boss1GUI, Boss3GUI
	}

	// Time of the fade out, then of the fade in
	public float m_FadeTime = 0.25f;
	public InputScheduler m_InputScheduler;

	// Level selection parameters waiting for the screen, with the level being left when posted from a level, kept across scene loads
	private static Hashtable s_LevelSelectionParameters;

	private Dictionary<GUIType, GUIScreen> m_Screens = new Dictionary<GUIType, GUIScreen>();
	private List<GUIScreen> m_Order = new List<GUIScreen>();
	private Transform m_MiddleCenter;
	/// <summary>
	/// -1 means no fade is running. Displaying FadeGUI sets it to 0.
	/// </summary>
	private float m_FadeTimer = -1.0f;
	private string m_RollOver;

	void Awake()
	{
		m_MiddleCenter = new GameObject("MiddleCenter").transform;
		m_MiddleCenter.parent = transform;
		m_MiddleCenter.localPosition = Vector3.zero;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnDisplayScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivatePopUp");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSetLevelSelectionParameters");
	}

	void Start()
	{
		if (m_InputScheduler == null)
			m_InputScheduler = (InputScheduler)FindObjectOfType(typeof(InputScheduler));
		Register();
	}

	void Update()
	{
		if (m_FadeTimer < 0.0f)
			return;
		float before = m_FadeTimer;
		m_FadeTimer += Time.deltaTime;
		// Fires once, on the frame the timer crosses m_FadeTime. With 0.25, a step from 0.24 to
		// 0.26 posts it, and the fade ends once the timer reaches 0.5.
		if (before < m_FadeTime && m_FadeTimer >= m_FadeTime)
			NotificationCenter.DefaultCenter.PostNotification(this, "OnFadeOutStart");
		if (m_FadeTimer >= 2 * m_FadeTime)
		{
			m_FadeTimer = -1.0f;
			Hide(GUIType.FadeGUI);
		}
	}

	/// <summary>The screens shown, newest first</summary>
	public List<GUIScreen> GetShownScreens()
	{
		// Destroyed (null) and inactive screens are left out. Reversing puts the last displayed
		// screen first.
		List<GUIScreen> shown = m_Order.FindAll(screen => screen != null && screen.gameObject.activeSelf);
		shown.Reverse();
		return shown;
	}

	public GUIScreen GetScreen(GUIType type)
	{
		GUIScreen screen = Existing(type);
		if (screen == null)
		{
			// The path uses the enum name, e.g. "GUI/PauseGUI". If no view exists there, null is
			// returned and Display shows nothing.
			Object view = Resources.Load("GUI/" + type);
			if (view == null)
				return null;
			GameObject go = (GameObject)Instantiate(view);
			// A screen that already has a parent after instantiation keeps it. Only an unparented
			// one is placed under the manager.
			if (go.transform.parent == null)
			{
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
			}
			screen = go.GetComponent<GUIScreen>();
			// A newly made screen starts hidden, so GetScreen on its own never shows anything.
			screen.Hide();
			m_Screens[type] = screen;
		}
		return screen;
	}

	public void AddToMiddleCenter(Transform screen)
	{
		screen.parent = m_MiddleCenter;
		screen.localPosition = Vector3.zero;
	}

	#region IInputListener methods
	public int GetPriority()
	{
		return (int)InputScheduler.InputPriority.GUIManagerPriority;
	}

	public void Register()
	{
		m_InputScheduler.RegisterListener(this);
	}

	public bool ProcessInput()
	{
		if (m_FadeTimer >= 0.0f)
			return true;
		foreach (GUIScreen screen in GetShownScreens())
		{
			// The first screen whose OnInputKey returns true stops processing, so no mouse
			// handling happens that frame.
			if (screen.gameObject.activeSelf && screen.OnInputKey())
				return false;
		}

		if (m_FadeTimer >= 0.0f)
			return true;

		Vector3 mouse = InputWrapper.Wrapper.GetMousePosition();
		// Maps the mouse to a point relative to the manager, measured from the screen centre. With
		// a 640×480 screen, mouse (400, 300) and the manager at the origin, the point is (80, 60,
		// -1000). The ray then runs 2000 units along +z.
		Vector3 point = transform.position + new Vector3(mouse.x - Screen.width / 2, mouse.y - Screen.height / 2, -1000.0f);
		Ray ray = new Ray(point, Vector3.forward);
		// Only the newest shown screen that has any collider is tested, so screens below it never
		// get mouse input. Array.Find takes the first collider hit in child order, not the nearest
		// one.
		GUIScreen hitScreen = GetShownScreens().Find(screen => screen.GetComponentsInChildren<Collider>().Length > 0);
		RaycastHit hitInfo;
		Collider hit = hitScreen == null ? null : System.Array.Find(hitScreen.GetComponentsInChildren<Collider>(), col => col.Raycast(ray, out hitInfo, 2000.0f));

		bool isButton = hit != null && hit.gameObject.layer == LayerMask.NameToLayer("GUIButton");
		// Buttons produce no roll-over. The screen is told only when the hovered item changes, and
		// m_RollOver resets to null when nothing is hovered, so re-entering the same item notifies
		// again.
		string rollOver = hit != null && !isButton ? hit.name : null;
		if (rollOver != null && rollOver != m_RollOver)
			hitScreen.OnInteractiveItemRollOver(rollOver);
		m_RollOver = rollOver;

		if (hit == null || !InputWrapper.Wrapper.GetMouseClic())
			return true;

		GUISpecialButton special = hit.GetComponent<GUISpecialButton>();
		// A deactivated special button takes the click without passing it to the screen.
		if (special != null && !special.IsActive())
			return false;
		if (isButton)
			hitScreen.OnButton(hit.name);
		else
			hitScreen.OnInteractiveItem(hit.name);
		return false;
	}
	#endregion

	private void Display(GUIType type, Hashtable data)
	{
		GUIScreen screen = GetScreen(type);
		if (screen == null)
			return;

		if (type == GUIType.FadeGUI)
			m_FadeTimer = 0.0f;
		if (type == GUIType.ObjectObtentionGUI)
			((ObjectObtentionGUI)screen).SetObject((string)data["objectName"]);
		if (type == GUIType.LevelSelectionGUI && s_LevelSelectionParameters != null)
		{
			Hashtable parameters = s_LevelSelectionParameters;
			s_LevelSelectionParameters = null;
			// "worldLeft" exists only when the parameters were posted while a GameManager existed.
			// The screen is then shown at the level just left with no animation, and is next set
			// to the target level with the requested animation. The static parameters are cleared
			// first, so they apply to one display only.
			if ((bool)parameters["progressAnim"] && parameters.ContainsKey("worldLeft"))
			{
				// The progress starts from the level just finished
				((LevelSelectionv2GUI)screen).SetParameters((int)parameters["worldLeft"], (int)parameters["levelLeft"], (bool)parameters["isInMenuScene"], false);
				screen.Show();
			}
			((LevelSelectionv2GUI)screen).SetParameters((int)parameters["world"], (int)parameters["level"], (bool)parameters["isInMenuScene"], (bool)parameters["progressAnim"]);
		}

		// Removing before adding moves a screen that is displayed again to the end, making it the
		// newest.
		m_Order.Remove(screen);
		m_Order.Add(screen);
		screen.Show();
	}

	/// <summary>The screen of that type if it was made, else null</summary>
	private GUIScreen Existing(GUIType type)
	{
		GUIScreen screen;
		m_Screens.TryGetValue(type, out screen);
		return screen;
	}

	private void Hide(GUIType type)
	{
		GUIScreen screen = Existing(type);
		if (screen != null && screen.gameObject.activeSelf)
			screen.Hide();
	}

	private void OnDisplayScreen(NotificationCenter.Notification notif)
	{
		Display((GUIType)notif.data["screenID"], notif.data);
	}

	private void OnHideScreen(NotificationCenter.Notification notif)
	{
		Hide((GUIType)notif.data["screenID"]);
	}

	private void OnActivateScreen(NotificationCenter.Notification notif)
	{
		GUIScreen screen = Existing((GUIType)notif.data["screenID"]);
		if (screen != null)
			screen.Activate(true);
	}

	private void OnDeActivateScreen(NotificationCenter.Notification notif)
	{
		GUIScreen screen = Existing((GUIType)notif.data["screenID"]);
		if (screen != null)
			screen.Activate(false);
	}

	private void OnActivatePopUp(NotificationCenter.Notification notif)
	{
		// Displays the pop-up first, then fills it. The data must hold every key read below.
		Display(GUIType.PopUpGUI, notif.data);
		PopUpGUI popUp = (PopUpGUI)GetScreen(GUIType.PopUpGUI);
		popUp.SetParameters((GameObject)notif.data["caller"], (string)notif.data["bodyText"], (string)notif.data["choice1Text"],
			(string)notif.data["choice2Text"], (string)notif.data["choice1CB"], (string)notif.data["choice2CB"], (string)notif.data["backCB"]);
	}

	private void OnSetLevelSelectionParameters(NotificationCenter.Notification notif)
	{
		// Cloned, so later changes to the poster's table do not reach the stored copy. Example: if
		// posted in world 2, level 3, "worldLeft" becomes 1 and "levelLeft" becomes 2.
		s_LevelSelectionParameters = (Hashtable)notif.data.Clone();
		GameManager gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		if (gameManager != null)
		{
			s_LevelSelectionParameters["worldLeft"] = gameManager.GetCurrentWorld() - 1;
			s_LevelSelectionParameters["levelLeft"] = gameManager.GetCurrentLevel() - 1;
		}
	}
}
