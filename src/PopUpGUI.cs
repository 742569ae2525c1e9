/*
 * Shows a two-choice popup and reports the player's answer back to a caller object by method name.
 * SetParameters stores the caller, writes the body and choice texts, and records three method
 * names. Picking an entry or going back sends the matching name to the caller with SendMessage,
 * then posts OnHideScreen with this screen's ID. A nav bar is reparented under the highlighted
 * entry, and roll-over or the Up and Down keys move it between the two entries, wrapping at either
 * end. SetParameters must run before any choice, because m_Caller is set only there.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/PopUpGUI")]
public class PopUpGUI : GUIScreen
{
	/// <summary>
	/// Index into m_Entries of the highlighted choice, either 0 or 1.
	/// </summary>
	int m_CurrentEntry;

	Transform[] m_Entries = new Transform[2];
	Animation m_NavBar;
	GameObject m_Body;

	GameObject m_Caller;
	string m_Choice1CB;
	string m_Choice2CB;
	string m_BackCB;

	public override void Awake()
	{
		// These child names must equal the item strings in OnInteractiveItem, because OnInputKey
		// passes an entry's name back into it.
		m_Entries[0] = transform.FindChild("Cont_Choise1");
		m_Entries[1] = transform.FindChild("Cont_Choise2");
		m_Body = transform.FindChild("Cont_txt_Infos").gameObject;
		m_NavBar = transform.FindChild("NavBar").animation;

		base.Awake();
	}

	public override void Show()
	{
		base.Show();

		m_CurrentEntry = 0;
		// Each Show resets the highlight to the first choice. The nav bar is parented to the entry
		// and offset half a unit along its local z.
		m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
		m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
	}

	public override void Hide()
	{
		base.Hide();
	}

	public override void
	OnInteractiveItem(string item)
	{
		if (!m_IsActive) return;
		Hashtable parameters = new Hashtable();

		switch (item)
		{
			case "Cont_Choise1":
				m_Caller.SendMessage (m_Choice1CB);
				parameters.Add("screenID", GUIManager.GUIType.PopUpGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", parameters);
				break;
			case "Cont_Choise2":
				m_Caller.SendMessage (m_Choice2CB);
				parameters.Add("screenID", GUIManager.GUIType.PopUpGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", parameters);
				break;
		}

		// The GO sound plays for any item, including names that no case matches.
		SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_GO);
	}

	public override void 
	OnInteractiveItemRollOver(string item)
	{
		if (!m_IsActive) return;
		base.OnInteractiveItemRollOver(item);

		int newEntry = m_CurrentEntry;

		switch (item)
		{
			case "Cont_Choise1":
				newEntry = 0;
				break;
			case "Cont_Choise2":
				newEntry = 1;
				break;
		}

		if (newEntry != m_CurrentEntry)
		{
			m_CurrentEntry = newEntry;
			m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar2");

			SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CHOICE);
		}
	}

	public override void
	OnButton(string item)
	{
		if (!m_IsActive) return;
		Hashtable parameters = new Hashtable();

		switch (item)
		{
			case "Cont_Back":
				m_Caller.SendMessage (m_BackCB);
				parameters.Add("screenID", GUIManager.GUIType.PopUpGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", parameters);

				SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CLOSE);
				break;
		}
	}

	public override bool
	OnInputKey()
	{
		if (!m_IsActive) return false;

		if (Input.GetKeyDown (KeyCode.KeypadEnter) || Input.GetKeyDown (KeyCode.Return))
		{
			// Enter reuses the click path by passing in the name of the highlighted entry's
			// object.
			OnInteractiveItem (m_Entries[m_CurrentEntry].name);
			return (true);
		}

		if (Input.GetKeyDown (KeyCode.Escape))
		{
			OnButton ("Cont_Back");
			return (true);
		}

		int newEntry = m_CurrentEntry;

		if (Input.GetKeyDown (KeyCode.UpArrow))
		{
			// Up from entry 0 gives -1, which wraps to Length - 1 = 1. Down from entry 1 gives (1
			// + 1) % 2 = 0.
			--newEntry;
			if (newEntry < 0)
				newEntry = m_Entries.Length - 1;
		}
		else if (Input.GetKeyDown (KeyCode.DownArrow))
		{
			newEntry = (newEntry + 1) % m_Entries.Length;
		}

		if (newEntry != m_CurrentEntry)
		{
			m_CurrentEntry = newEntry;
			m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar2");

			SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CHOICE);

			return (true);
		}

		// False tells the caller that the key was not consumed here.
		return (false);
	}

	public override void
	OnAnimationEvent(string eventName)
	{
	}

	// PopUpGUI specific methods

	public void 
	SetParameters(GameObject caller, string bodyText, string choice1Text, string choice2Text, string choice1CB, string choice2CB, string backCB)
	{
		m_Caller = caller;
		SetText(m_Body, bodyText);
		SetText(m_Entries[0].gameObject, choice1Text);
		SetText(m_Entries[1].gameObject, choice2Text);
		m_Choice1CB = choice1CB;
		m_Choice2CB = choice2CB;
		m_BackCB = backCB;
	}

	void 
	SetText(GameObject cont, string text)
	{
		// Every tk2dTextMesh under the container gets the same string, and Commit applies it to
		// the mesh.
		tk2dTextMesh[] textComponents = cont.GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < textComponents.Length; ++i)
		{
			textComponents[i].text = text;
			textComponents[i].Commit();
		}
	}
}
