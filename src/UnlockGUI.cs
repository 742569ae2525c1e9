/*
 * Advertising screen that cycles promotional images with captions and can start the full-game
 * purchase. Show resets the slideshow and labels the unlock button. Update moves to the next image
 * every m_ImageTime seconds, wrapping over the children of Cont_Images. The button calls
 * InAppPurchase when it is initialized and otherwise opens PopUpGUI with a billing error. Input
 * stays off until a cancel, failure or error-close notification turns it back on, or a purchase
 * starts a fade. OnFadeOutStart then hides this screen, selects level selection after a purchase
 * or the main menu otherwise, and loads the Menus scene.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/UnlockGUI")]
public class UnlockGUI : GUIScreen
{
	/// <summary>
	/// Seconds that each image stays on screen before Update advances.
	/// </summary>
	public float m_ImageTime = 4.0f;
	int m_ImagesCount;

	Transform m_ContImages;
	GameObject m_Txt;
	float m_ImageTimer;
	int m_CurrentImage;

	bool m_Purchased;

	public override void Awake()
	{
		m_ContImages = transform.Find("Cont_Images");
		m_ImagesCount = m_ContImages.childCount;
		m_Txt = transform.Find("Texte").gameObject;
		
		base.Awake();

		m_GuiManager.AddToMiddleCenter(transform);

		Transform bt = transform.Find("Bt_Unlock");
		// Bt_Unlock is deactivated on Awake, but Show still writes its label.
		bt.gameObject.SetActive(false);
	}
	
	public override void Reset()
	{
		base.Reset();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");

		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGamePurchased");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGameCanceled");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGameFailed");
	}

	public override void Show()
	{
		base.Show();
		m_ImageTimer = 0.0f;
		m_CurrentImage = 0;
		ChangeImage();

		m_Purchased = false;

		GameObject text = transform.Find("Bt_Unlock/Bouton/Cont_txt").gameObject;
		foreach (tk2dTextMesh display in text.GetComponentsInChildren<tk2dTextMesh>())
		{
			display.text = m_TextManager.GetMenusText("Txt_Unlock");
			display.Commit();
		}
	}

	public override bool IsDetachable()
	{
		return (true);
	}

	public override void
	Update()
	{
		m_ImageTimer += Time.deltaTime;
		if (m_ImageTimer >= m_ImageTime)
		{
			m_ImageTimer = 0.0f;
			// With three images, index 2 wraps to (2 + 1) % 3 = 0.
			m_CurrentImage = (m_CurrentImage + 1) % m_ContImages.childCount;
			ChangeImage();
		}
	}

	public override void
	OnButton(string item)
	{
		if (!m_IsActive) return;
		
		switch (item)
		{
			case "Cont_Back":
				GoBack();				
				break;
			case "Bouton":
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO);
				InAppPurchase inApp = (InAppPurchase)FindObjectOfType(typeof(InAppPurchase));
				if (inApp.IsInitialized())
				{
					inApp.UnlockFullGame();
				} 
				else
				{
					// The popup gets empty choice texts and callbacks. Only backCB names a method,
					// OnCloseError, which PopUpGUI later sends to this object.
					Hashtable parameters = new Hashtable();
					parameters.Add("caller", this.gameObject);
					parameters.Add("bodyText", m_TextManager.GetMenusText("ErrorBillingiOS"));
					parameters.Add("choice1Text", string.Empty);
					parameters.Add("choice2Text", string.Empty);
					parameters.Add("choice1CB", string.Empty);
					parameters.Add("choice2CB", string.Empty);
					parameters.Add("backCB", "OnCloseError");
					NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", parameters);
				}

				// Input is disabled after either branch until a purchase result or OnCloseError
				// arrives.
				m_IsActive = false;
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
			return (true);
		}
		
		return false;
	}

	public override void 
	OnAnimationEvent(string eventName)
	{
	}

	// UnlockGUI specific methods

	void
	ChangeImage()
	{
		for (int i = 0; i < m_ContImages.childCount; ++i)
		{
			// Children must be named 01, 02 and so on. Image index 0 matches the child named 01.
			if (m_ContImages.GetChild(i).name == "0" + (m_CurrentImage + 1))
			{
				m_ContImages.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				m_ContImages.GetChild(i).gameObject.SetActive(false);
			}
		}

		// Caption keys follow the image index, 1-based: Txt_Unlock_1, Txt_Unlock_2 and so on.
		string text = m_TextManager.GetMenusText("Txt_Unlock_" + (m_CurrentImage + 1));
		foreach (tk2dTextMesh textComponent in m_Txt.GetComponentsInChildren<tk2dTextMesh>())
		{
			textComponent.text = text;
			textComponent.Commit();
		}
	}

	void
	OnFullGamePurchased()
	{
		// m_Purchased is read in OnFadeOutStart to choose level selection over the main menu.
		m_Purchased = true;
		m_IsActive = false;
		m_Fading = true;
		Hashtable parameters = new Hashtable();
		parameters.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", parameters);
	}

	void
	OnFullGameCanceled()
	{
		m_IsActive = true;
	}

	void
	OnFullGameFailed()
	{
		m_IsActive = true;
	}

	void
	OnCloseError()
	{
		m_IsActive = true;
	}
	
	void 
	GoBack()
	{
		m_IsActive = false;
		m_Fading = true;
		Hashtable parameters = new Hashtable();
		parameters.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", parameters);
		
		SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CLOSE);
	}

	void 
	OnFadeOutStart()
	{
		if (!m_Fading)
			return;

		m_Fading = false;
		// One Hashtable is reused for every notification below, so OnSetMenuState and OnLoadScene
		// also carry screenID. Each key is added only once, because Hashtable.Add throws on a
		// duplicate key.
		Hashtable parameters = new Hashtable();
		parameters.Add("screenID", GUIManager.GUIType.UnlockGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", parameters);

		if (m_Purchased)
		{
			// After a purchase, the level selection parameters are posted before the menu state.
			// The state key is added only after that post.
			parameters.Add("world", 0);
			parameters.Add("level", 3);
			parameters.Add("isInMenuScene", false);
			parameters.Add("progressAnim", false);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", parameters);
			parameters.Add("state", MenuScheduler.MenuState.LevelSelection);
		}
		else
		{
			parameters.Add("state", MenuScheduler.MenuState.MainMenu);
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", parameters);
		parameters.Add("scene", "Menus");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", parameters);
		
		Hide ();
	}
}
