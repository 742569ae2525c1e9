/*
 * Shows sixteen toys on a horizontal strip that slides one toy width for each arrow press. Show
 * refreshes each toy's locked or unlocked image from the profile, snaps the strip back to its base
 * position, and writes the first toy's texts and the overall percentage. ChangeToy sets a target x
 * and clears the texts. Update then moves the strip toward that target at m_Speed and, on arrival,
 * writes the current toy's name and info. Back fades out through FadeGUI, and OnFadeOutStart,
 * subscribed in Reset, posts OnToysHided and hides the screen.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/ToysGUI")]
public class ToysGUI : GUIScreen
{
	/// <summary>
	/// Spacing between toys on the strip. Toy n is centred when the strip's x is the base x minus n
	/// * 480.
	/// </summary>
	static float TOY_OFFSET = 480.0f;
	static int TOY_COUNT = 16;
	public float m_Speed = 1000.0f;
	
	Transform m_ContToys;
	Transform[] m_Toys = new Transform[TOY_COUNT];	
	GameObject m_ToyName;
	tk2dTextMesh m_Percentage;
	GameObject m_Infos;

	Vector3 m_BasePosition;
	/// <summary>
	/// Vector3.zero marks that no slide is in progress. Update moves the strip only while this
	/// value is non-zero.
	/// </summary>
	Vector3 m_TargetPosition;
	/// <summary>
	/// Index of the selected toy, from 0 to TOY_COUNT - 1.
	/// </summary>
	int m_Offset;

	public override void Awake()
	{
		m_ContToys = transform.FindChild("Cont_Toys");

		for (int i = 0; i < TOY_COUNT; ++i)
		{
			// The "00" format gives the names Cont_01 to Cont_16.
			m_Toys[i] = transform.FindChild("Cont_Toys/Cont_" + (i + 1).ToString("00"));
		}
		
		m_ToyName = transform.FindChild("Cont_Name").gameObject;
		m_Percentage = transform.FindChild("Cont_Titre/Total").GetComponent<tk2dTextMesh>();
		m_Infos = transform.FindChild("Cont_Infos").gameObject;

		m_BasePosition = m_ContToys.localPosition;

		base.Awake();
	}

	public override void Reset()
	{
		base.Reset();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

	public override void Show()
	{
		base.Show();

		DisplayToys();
		m_ContToys.localPosition = m_BasePosition;
		m_TargetPosition = Vector3.zero;
		m_Offset = 0;
		SetCurrentToyName();
		SetPercentage();
	}

	public override void
	Update()
	{
		if (m_TargetPosition != Vector3.zero)
		{
			float newPos = m_ContToys.localPosition.x;
			// The sign of the remaining distance picks the direction. The step is deltaTime *
			// m_Speed, for example 0.016 * 1000 = 16 units in one frame.
			float sign = Mathf.Sign(m_TargetPosition.x - newPos);
			newPos += sign * Time.deltaTime * m_Speed;

			// An overshoot snaps the strip to the target and ends the slide, so the strip never
			// passes it. The name is refreshed only at this point.
			if ((sign < 0.0f && newPos < m_TargetPosition.x) ||
			    (sign > 0.0f && newPos > m_TargetPosition.x))
			{
				newPos = m_TargetPosition.x;
				m_TargetPosition = Vector3.zero;
				SetCurrentToyName();
			}

			Vector3 currentPos = m_ContToys.localPosition;
			currentPos.x = newPos;
			m_ContToys.localPosition = currentPos;
		}
	}

	public override void 
	OnButton (string item)
	{
		if (!m_IsActive) return;
		
		switch (item)
		{
			case "Cont_Back":
				SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CLOSE);
				GoBack();
				break;
			case "Cont_ArrowL":
				ChangeToy(-1);
				break;
			case "Cont_ArrowR":
				ChangeToy(1);
				break;
		}
	}

	public override bool 
	OnInputKey()
	{
		if (!m_IsActive) return (false);
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButton("Cont_Back");
			return (false);
		}
		if (Input.GetKeyDown (KeyCode.LeftArrow))
		{
			OnButton("Cont_ArrowL");
			return (true);
		}
		if (Input.GetKeyDown (KeyCode.RightArrow))
		{
			OnButton("Cont_ArrowR");
			return (true);
		}
		
		return false;
	}

	public override void OnAnimationEvent(string eventName)
	{
		
	}
	
	// ToysGUIspecific methods

	void
	DisplayToys()
	{
		for (int i = 0; i < TOY_COUNT; ++i)
		{
			// Toys map to world and level four at a time, both 1-based. For example i = 5 gives w
			// = 2 and l = 2.
			int w = i / 4 + 1;
			int l = i % 4 + 1;

			GameObject imgUnlockCont = m_Toys[i].FindChild("unlocked").gameObject;
			GameObject imgLockCont = m_Toys[i].FindChild("locked").gameObject;
			
			if (StaticSave.GetCurrentProfile().IsToyFound(w, l))
			{
				imgUnlockCont.SetActive(true);
				imgLockCont.SetActive(false);
			}
			else
			{
				imgUnlockCont.SetActive(false);
				imgLockCont.SetActive(true);
			}
		}
	}

	void
	SetCurrentToyName()
	{
		int w = m_Offset / 4 + 1;
		int l = m_Offset % 4 + 1;

		if (StaticSave.GetCurrentProfile().IsToyFound(w, l))
		{
			// A found toy uses the key Toy_W2_L2 for w = 2 and l = 2, both for its name and for
			// its info text.
			string key = "Toy_W" + w + "_L" + l;

			SetText (m_ToyName, m_TextManager.GetObjectObtentionDesc(key));
			SetText (m_Infos, m_TextManager.GetMenusText(key));
		}
		else
		{
			SetText(m_ToyName, "???");
			SetText(m_Infos, string.Empty);
		}
	}

	void 
	SetText(GameObject cont, string text)
	{
		tk2dTextMesh[] textComponents = cont.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh textComponent in textComponents)
		{
			textComponent.text = text;
			textComponent.Commit();
		}
	}

	void
	SetPercentage()
	{
		int percentage = StaticSave.GetCurrentProfile().GetToysPercentage();

		// The "00" format pads single digits, so 7 shows as 07%.
		m_Percentage.text = percentage.ToString("00") + "%";
		m_Percentage.Commit();
	}

	void
	ChangeToy(int offset)
	{
		int newOffset = m_Offset + offset;

		// There is no wraparound. Stepping past the first or last toy plays the error sound and
		// changes nothing.
		if (newOffset < 0 || newOffset >= TOY_COUNT)
		{
			SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_ERROR);
			return;
		}
		SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_ARROW);

		m_Offset = newOffset;

		// y and z are copied from the world position while x is set as a local offset. Update only
		// reads x.
		m_TargetPosition = m_ContToys.position;
		m_TargetPosition.x = m_BasePosition.x - m_Offset * TOY_OFFSET;

		// The texts stay empty while the strip moves, and Update fills them in when the slide
		// ends.
		SetText (m_ToyName, string.Empty);
		SetText (m_Infos, string.Empty);
	}

	void 
	GoBack()
	{
		m_IsActive = false;
		m_Fading = true;
		Hashtable parameters = new Hashtable();
		parameters.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", parameters);
	}

	void 
	OnFadeOutStart()
	{
		if (!m_Fading)
			return;

		m_Fading = false;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnToysHided");

		Hide ();
	}
}
