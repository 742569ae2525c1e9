/*
 * Runs a level-selection screen that shows one world's level nodes, which levels are locked, a
 * marker (m_ContGary) that slides along x between nodes, toy and secret indicators for the
 * selected level, and the world's completion percentage. A caller passes the starting world and
 * level through SetParameters before Show. Show either snaps the marker to that level at once or,
 * in progress mode, plays an end-of-level animation whose "EndLevel" and "LevelUnlocked" events
 * unlock the new level and slide the marker to it. Buttons, clicks on level nodes and keys change
 * the selection. Launching a level or backing out sets m_Fading and requests the fade screen, and
 * OnFadeOutStart, registered in Reset, then loads a scene or shows the main menu depending on
 * m_LaunchLevel and m_IsInMenuScene.
 */
using UnityEngine;
using System.Collections;


[AddComponentMenu("Scripts/GUI/LevelSelectionv2GUI")]
public class LevelSelectionv2GUI : GUIScreen
{
    /// <summary>
    /// The current pair is what the screen shows and launches. The next pair holds the values from
    /// SetParameters and is copied into the current pair in Show when not in progress mode, or at
    /// the "EndLevel" animation event.
    /// </summary>
    private int m_CurrentWorld = 0;
    private int m_CurrentLevel = 0;
    private int m_NextWorld = 0;
    private int m_NextLevel = 0;

    /// <summary>
    /// When true, backing out fades to the main menu screen; otherwise a confirmation popup is
    /// shown and a confirmed exit loads the "Menus" scene.
    /// </summary>
    private bool m_IsInMenuScene = false;
    /// <summary>
    /// True while the end-of-level progression plays; the special buttons stay deactivated until it
    /// is cleared, either at "EndLevel" when no slide is needed or in Update when the slide
    /// arrives.
    /// </summary>
    private bool m_ProgressAnim = false;

    private bool m_LaunchLevel = false;

    /// <summary>
    /// Set at "EndLevel" before the unlock slide; while true, MoveToLevel ignores clicks on level
    /// nodes. Cleared on arrival and in Show.
    /// </summary>
    private bool m_AutoMovement = false;

    /// <summary>
    /// Number of levels keyboard navigation cycles through: 4 in the restricted purchase state,
    /// otherwise Profile.LEVELS_PER_WORLD.
    /// </summary>
    private int m_LevelCount = Profile.LEVELS_PER_WORLD;

    /// <summary>
    /// Horizontal speed of the marker in units per second.
    /// </summary>
    public float m_GarySpeed = 300.0f;
    /// <summary>
    /// Vector3.zero means no slide is pending; any other value is the destination Update moves
    /// m_ContGary toward.
    /// </summary>
    private Vector3 m_TargetPosition = Vector3.zero;

    // Components
    private Transform[] m_Levels = new Transform[Profile.LEVELS_PER_WORLD];
    private Transform m_ContGary = null;

    private Transform m_ContToy = null;
    private GameObject m_ToyOn = null;
    private GameObject m_ToyOff = null;

    private Transform m_ContSecret = null;
    private Transform m_ContTxt = null;
    private GameObject m_SecretOn = null;
    private GameObject m_SecretOff = null;

    private GameObject m_ContEndLevel = null;
    private GameObject m_Arrows = null;

    private GameObject m_Bar3 = null;
    private GameObject m_Bar4 = null;

    private tk2dTextMesh m_ContWorldTxt = null;
    private tk2dTextMesh m_ContWorldTxtShadow = null;
    private tk2dTextMesh m_WorldPercentage = null;

    private tk2dAnimatedSprite m_GaryEndLevel = null;
    private Animation m_FinishLevelAnim = null;     // Container : anim de fin de niveau
    private Animation m_BGColorAnim = null;
    private Animation m_ContLvlAnim = null;

    /// <summary>
    /// Collected from all children in Awake; deactivated during the progression animation so input
    /// can't interfere.
    /// </summary>
    private GUISpecialButton[] m_SpecialButtons;

    /// <summary>
    /// When no InAppPurchase object exists, the screen behaves as if the full game is unlocked.
    /// </summary>
    private InAppPurchase m_InAppPurchase = null;

    /// <summary>
    /// Caches children by fixed hierarchy paths, so renaming a child in the prefab makes the
    /// .gameObject or GetComponent call on the null result fail here.
    /// </summary>
    public override void Awake()
    {
        for (int i = 0; i < Profile.LEVELS_PER_WORLD; ++i )
        {
            // Index i maps to "Cont_Level" + (i + 1), e.g. index 0 to Cont_Level1, the same names
            // OnInteractiveItem matches.
            m_Levels[i] = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Level" + (i + 1));
        }
        m_ContGary = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Gary");

        m_ContToy = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy");
        m_ToyOn = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy/Toy_On").gameObject;
        m_ToyOff = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy/Toy_Off").gameObject;

        m_ContSecret = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret");
        m_ContTxt = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Txt");
        m_SecretOn = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret/Secret_On").gameObject;
        m_SecretOff = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret/Secret_Off").gameObject;

        m_ContEndLevel = transform.FindChild("Cont_Interface/Cont_EndLevel").gameObject;

        m_Arrows = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows").gameObject;

        m_Bar3 = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Bars/Sprite3").gameObject;
        m_Bar4 = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Bars/Sprite4").gameObject;

        m_ContWorldTxt = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World").GetComponent<tk2dTextMesh>();
        m_ContWorldTxtShadow = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World_Shadow").GetComponent<tk2dTextMesh>();

        m_WorldPercentage = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Total").GetComponent<tk2dTextMesh>();

        m_FinishLevelAnim = transform.FindChild("Cont_Interface").animation;
        m_BGColorAnim = transform.FindChild("Cont_BG/BG_Color").animation;
        m_ContLvlAnim = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels").animation;

        m_GaryEndLevel = transform.FindChild("Cont_Interface/Cont_EndLevel/Gary").GetComponent<tk2dAnimatedSprite>();

        m_SpecialButtons = GetComponentsInChildren<GUISpecialButton>();

        m_InAppPurchase = (InAppPurchase)FindObjectOfType(typeof(InAppPurchase));
        m_LevelCount = Profile.LEVELS_PER_WORLD;

        base.Awake();
    }

    // Use this for initialization
    public void Start()
    {

    }

    public override void Reset()
    {
        base.Reset();

        // Without this observer, the fade requested by GO or Back would never lead to a scene load
        // or screen change.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    // Update is called once per frame
    public override void Update()
    {
		// Moves only along x. Example: x 100, target 110, speed 300, deltaTime 0.05 gives a step
		// of 15, so x would reach 115. That passes the target, so x is clamped to 110 and the
		// target and auto-movement are cleared.
		if(m_TargetPosition != Vector3.zero)
		{
			float currentX = m_ContGary.position.x;
				
			// Mathf.Sign returns 1 for zero, so a marker already at the target still steps forward
			// once and is clamped back on the same frame.
			float dir = Mathf.Sign(m_TargetPosition.x - currentX);
			
			currentX += dir * Time.deltaTime * m_GarySpeed;
			
			if((dir < 0.0f && currentX < m_TargetPosition.x) || (dir > 0.0f && currentX > m_TargetPosition.x))
			{
				currentX = m_TargetPosition.x;
				
				m_TargetPosition = Vector3.zero;
                m_AutoMovement = false;
			}
			
			Vector3 pos = m_ContGary.position;
			pos.x = currentX;
			
			m_ContGary.position = pos;

            // Si on est en mode progression et que je deplacement est terminé
            if (m_ProgressAnim && m_TargetPosition == Vector3.zero)
            {
                for (int i = 0; i < m_SpecialButtons.Length; ++i)
                {
                    m_SpecialButtons[i].Activate();
                }
                
                m_ProgressAnim = false;
            }
        }
    }

    /*
     * Events
     */

    public override void Show()
    {
        base.Show();

        // Restricted state: the world arrows are hidden, the fifth node (index 4) and its bar are
        // hidden, and keyboard navigation is limited to four levels.
        if ((m_InAppPurchase != null) && !m_InAppPurchase.IsFullGameUnlocked())
        {
            m_Arrows.SetActive(false);

            m_Levels[3].gameObject.SetActive(true);
            m_Levels[4].gameObject.SetActive(false);

            m_Bar3.SetActive(true);
            m_Bar4.SetActive(false);

            m_LevelCount = 4;
        }
        else
        {
            m_Arrows.SetActive(true);

            m_Levels[3].gameObject.SetActive(true);
            m_Levels[4].gameObject.SetActive(true);

            m_Bar3.SetActive(true);
            m_Bar4.SetActive(true);

            m_LevelCount = Profile.LEVELS_PER_WORLD;
        }

		// Réinitialisation des paramètres de déplacement
		m_TargetPosition = Vector3.zero;
        m_AutoMovement = false;

        // In progress mode the current world and level still hold the previous level, so the
        // display below shows the old state until the "EndLevel" event commits the next values.
        if (m_ProgressAnim)
        {
            // Réinitialisation
            m_ContEndLevel.SetActive(true);

            // Lancement de l'anim de fin de level
            m_FinishLevelAnim.Play();
            m_GaryEndLevel.Play();

            // Desactivation des boutons pour eviter un pblm pendant l'anim
            for (int i = 0; i < m_SpecialButtons.Length; ++i)
            {
                m_SpecialButtons[i].DeActivate();
            }

            // Son de validation
            SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_GUI_CONGRATULATIONS);
        }
        else
        {
            // Container de l'anim de for de level
            m_ContEndLevel.SetActive(false);

            // The marker is placed before the current values are overwritten; SetGaryOnLevel only
            // reads the index it is given.
            SetGaryOnLevel(m_NextLevel);
            m_CurrentWorld = m_NextWorld;
            m_CurrentLevel = m_NextLevel;

            // Activation des boutons
            for (int i = 0; i < m_SpecialButtons.Length; ++i)
            {
                m_SpecialButtons[i].Activate();
            }
        }

        // The refresh must follow the branch above so it uses the just-committed world and level
        // when not in progress mode.
        DisplayWorld(m_CurrentWorld);
        ComputeLevelLocking();
        UpdateInfos();
    }

    public override void Hide()
    {
        base.Hide();

    }

    public override void OnInteractiveItem(string item)
    {
        if (!m_IsActive) 
            return;

        // Node names map to zero-based indices; any other item name is ignored.
        switch(item)
        {
            case "Cont_Level1":
                MoveToLevel(0);
                break;

            case "Cont_Level2":
                MoveToLevel(1);
                break;

            case "Cont_Level3":
                MoveToLevel(2);
                break;

            case "Cont_Level4":
                MoveToLevel(3);
                break;

            case "Cont_Level5":
                MoveToLevel(4);
                break;
        }
    }

    public override void OnButton(string item)
    {
        if (!m_IsActive) 
            return;

        Hashtable param = new Hashtable();

        switch (item)
        {
            // Only flags are set here; the scene itself is loaded in OnFadeOutStart from whatever
            // world and level are current at that time.
            case "Cont_GO":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
                
                // on lance le niveau
                m_LaunchLevel = true;
				m_IsActive = false;
                
                // On lance le fade to black
                m_Fading = true;
                param.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);

                break;
            case "Cont_Back":
            case "Cont_BackPc":
                // Big fader les autre boutons
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);

                // On revient en arriere
                if (m_IsInMenuScene)
                {
                    m_LaunchLevel = false;
                    m_IsActive = false;

                    m_Fading = true;
                    param.Add("screenID", GUIManager.GUIType.FadeGUI);
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);
                }
                else
                {
                    // POP-UP
                    param.Add("caller", this.gameObject);
                    param.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
                    param.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                    param.Add("choice2Text", m_TextManager.GetMenusText("No"));
                    param.Add("choice1CB", "OnGoBackToMainMenu");
                    param.Add("choice2CB", "OnStayInThisMenu");
                    param.Add("backCB", "OnStayInThisMenu");

                    NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", param);
                    m_IsActive = false;
                } 
                break;

            // The arrow buttons are hidden in the restricted purchase state, so world changes come
            // only from them when the full game is available.
            case "ArrowL":
                ChangeWorld(-1);
                break;

            case "ArrowR":
                ChangeWorld(1);
                break;
        }
    }

    /// <summary>
    /// Returns true only when Escape is handled. Enter and the arrow keys return false even when
    /// they act.
    /// </summary>
    public override bool OnInputKey()
    {
        if (!m_IsActive) 
            return false;

        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            // Big fader les autre boutons
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);

            Hashtable param = new Hashtable();

            // on lance le niveau
            m_LaunchLevel = true;
            m_IsActive = false;

            // On lance le fade to black
            m_Fading = true;
            param.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);

            return false;
        }

        // Retour menu principal
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Big fader les autre boutons
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);

            Hashtable param = new Hashtable();

            // On revient en arriere
            if (m_IsInMenuScene)
            {
                m_LaunchLevel = false;
                m_IsActive = false;

                m_Fading = true;
                param.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);
            }
            else
            {
                // POP-UP
                param.Add("caller", this.gameObject);
                param.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
                param.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                param.Add("choice2Text", m_TextManager.GetMenusText("No"));
                param.Add("choice1CB", "OnGoBackToMainMenu");
                param.Add("choice2CB", "OnStayInThisMenu");
                param.Add("backCB", "OnStayInThisMenu");

                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", param);
                m_IsActive = false;
            } 

            return true;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) )
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);

            // Wraps to 0 at m_LevelCount or when the next level is locked. Example: m_LevelCount 4
            // and current 3 gives 4, which equals the count, so the selection becomes 0.
            int nextLvl = m_CurrentLevel + 1;
            if (nextLvl == m_LevelCount)
            {
                nextLvl = 0;
            }
            else
            {
                if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, nextLvl))
                {
                    nextLvl = 0;
                }
            }

            m_CurrentLevel = nextLvl;
            UpdateInfos();
            MoveGaryTowardLevel(m_CurrentLevel);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow) )
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);

            int nextLvl = m_CurrentLevel - 1;
            if (nextLvl < 0)
            {
                nextLvl = (m_LevelCount - 1);
                // Starts at the last selectable level and walks down to the highest unlocked one.
                // Example: m_LevelCount 5 with levels 0 to 2 unlocked goes 4, 3, 2.
                for (; !StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, nextLvl); nextLvl--) { }
            }

            m_CurrentLevel = nextLvl;
            UpdateInfos();
            MoveGaryTowardLevel(m_CurrentLevel);
        }

        return false;
    }
    public override void OnAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            // When the next level is in the same world and is a different level, the marker is put
            // back on the old node and the new node's unlock is played. The "LevelUnlocked" event
            // then slides it to m_CurrentLevel, which by then holds the new level. Otherwise the
            // marker is placed directly and the buttons are restored here.
            case "EndLevel":
                // Si on change de niveau < sinon on ne fait rien
                if (m_NextWorld == m_CurrentWorld && m_NextLevel != m_CurrentLevel)
                {
                    // On replace Gary sur l'ancien level
                    SetGaryOnLevel(m_CurrentLevel);

                    // On active le mode auto movement
                    m_AutoMovement = true;

                    // On unlock le level
                    UnlockLevel(m_NextLevel);
                }
                else
                {
                    SetGaryOnLevel(m_NextLevel);

                    // On réactive les boutons
                    if (m_ProgressAnim)
                    {
                        for (int i = 0; i < m_SpecialButtons.Length; ++i)
                        {
                            m_SpecialButtons[i].Activate();
                        }

                        m_ProgressAnim = false;
                    }
                }

                // on désactive le conteneur de l'anim de fin de level
                m_ContEndLevel.SetActive(false);

                // This commit must come before the refresh and before "LevelUnlocked", which reads
                // m_CurrentLevel as the destination.
                m_CurrentWorld = m_NextWorld;
                m_CurrentLevel = m_NextLevel;

                DisplayWorld(m_CurrentWorld);
                ComputeLevelLocking();
                UpdateInfos();

                break;


            // Level débloqué, on peut passer au suivant
            case "LevelUnlocked":
                // Only sets the target; Update performs the slide and, in progress mode,
                // reactivates the buttons on arrival.
                MoveGaryTowardLevel(m_CurrentLevel);

                break;
        }
    }
    
    /* 
	 * Paramétre de l'écran: le level auquel il s'affiche à son lancement, on affiche aussi l'anim de progression après la réussite d'un level
	 */ 
	public void SetParameters(int world, int level, bool isInMenuScene, bool progressAnim)
    {
        m_NextWorld = world;
        m_NextLevel = level;
        m_IsInMenuScene = isInMenuScene;
        m_ProgressAnim = progressAnim;

        // In the restricted purchase state, level index 4 of world 0 is hidden, so a request for
        // it becomes index 3.
        if ((m_InAppPurchase != null) && !m_InAppPurchase.IsFullGameUnlocked() && m_NextWorld == 0 && m_NextLevel == 4)
        {
            m_NextLevel = 3;
        }
    }

    /* 
	 * FONCTIONS
	 */
    void SetGaryOnLevel(int level)
    { 
        // Places the marker 70 units below the node and keeps the marker's own z.
        // MoveGaryTowardLevel uses the same offset, though Update only moves along x.
        Vector3 pos = m_Levels[level].position;
        pos.z = m_ContGary.position.z;
        pos.y -= 70.0f;

        m_ContGary.position = pos;
    }

    void MoveGaryTowardLevel(int level)
    {
        m_TargetPosition = m_Levels[level].position;
        m_TargetPosition.z = m_ContGary.position.z;
        m_TargetPosition.y -= 70.0f;
    }

    void DisplayWorld(int world)
    {
        // The label is one-based: world 0 shows the "World" text followed by " 1".
        SetWorldText(m_TextManager.GetMenusText("World") + " " + (world + 1) );
        SetPercentage();

        // Plays, sets every state's time to 0.2 seconds per world, samples to apply that pose,
        // then stops so the background color stays fixed. Example: world 2 samples at 0.4.
        m_BGColorAnim.Play();
        foreach(AnimationState anim in m_BGColorAnim)
        {
            anim.time = 0.2f * world;
        }
        m_BGColorAnim.Sample();
        m_BGColorAnim.Stop();
    }

    void ComputeLevelLocking()
    {
        // Covers every node up to LEVELS_PER_WORLD, including a node that Show has hidden.
        for (int i = 0; i < Profile.LEVELS_PER_WORLD; ++i )
        {
            GameObject firstLevel = m_Levels[i].Find("Base_Off").gameObject;
            GameObject secondLevel = m_Levels[i].Find("Base_On").gameObject;

            // Renderers are switched on before choosing which of Base_Off and Base_On is active
            // for the node.
            firstLevel.renderer.enabled = true;
            secondLevel.renderer.enabled = true;

            if (StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, i) )
            {
                firstLevel.SetActive(false);
                secondLevel.SetActive(true);
            }
            else
            {
                firstLevel.SetActive(true);
                secondLevel.SetActive(false);
            }
        }
    }

    private void UpdateInfos()
    {
        // Index 4 hides the toy, secret and text panels; the queries below still run for it.
        if (m_CurrentLevel == 4)
        {
            m_ContToy.gameObject.SetActive(false);
            m_ContSecret.gameObject.SetActive(false);
            m_ContTxt.gameObject.SetActive(false);
        }
        else
        {
            m_ContToy.gameObject.SetActive(true);
            m_ContSecret.gameObject.SetActive(true);
            m_ContTxt.gameObject.SetActive(true);
        }

        // Check of the toy
        if (StaticSave.GetCurrentProfile().IsToyFound(m_CurrentWorld + 1, m_CurrentLevel + 1))
        {
            m_ToyOn.SetActive(true);
            m_ToyOff.SetActive(false);
        }
        else
        {
            m_ToyOn.SetActive(false);
            m_ToyOff.SetActive(true);
        }

        // Check of the bank
        if (StaticSave.GetCurrentProfile().IsBankOpened(m_CurrentWorld + 1, m_CurrentLevel + 1))
        {
            m_SecretOn.SetActive(true);
            m_SecretOff.SetActive(false);
        }
        else
        {
            m_SecretOn.SetActive(false);
            m_SecretOff.SetActive(true);
        }
    }

    void ChangeWorld(int worldChange)
    {
        // Wraps at both ends: -1 from world 0 gives WORLD_COUNT - 1, and WORLD_COUNT gives 0.
        int newWorld = m_CurrentWorld + worldChange;
        if (newWorld < 0)
        {
            newWorld = (Profile.WORLD_COUNT - 1);
        }
        else if (newWorld == Profile.WORLD_COUNT)
        {
            newWorld = 0;
        }

        // A world counts as reachable only if its first level is unlocked; otherwise only the
        // error sound plays and nothing changes.
        if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(newWorld, 0))
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR, false);
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW, false);

            // On remet a jour les infos
            m_CurrentWorld = newWorld;
            m_CurrentLevel = 0;

            // On refresh l'affichage
            SetGaryOnLevel(0);
            DisplayWorld(m_CurrentWorld);
            ComputeLevelLocking();
            UpdateInfos();

            m_ContLvlAnim.Play();

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHANGE_WORLD, false);

            // Clears any pending slide so Update does not keep moving the marker toward a node
            // from the previous world.
            m_TargetPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Text and shadow get the same string, and each is committed so the tk2d mesh rebuilds.
    /// </summary>
    void SetWorldText(string text)
    {
        m_ContWorldTxt.text = text;
        m_ContWorldTxt.Commit();

        m_ContWorldTxtShadow.text = text;
        m_ContWorldTxtShadow.Commit();
    }

    void SetPercentage()
    {
        int percent = StaticSave.GetCurrentProfile().GetWorldPercentage(m_CurrentWorld);
        
        // The "00" format pads to two digits: 7 shows "07%" and 100 shows "100%".
        m_WorldPercentage.text = percent.ToString("00") + "%";
        m_WorldPercentage.Commit();
    }

    void MoveToLevel(int level)
    {
        // Si on ne bouge pas deja et que c bien un nouveau level et qu'il est unlock
        if ( !m_AutoMovement && m_CurrentLevel != level && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, level))
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
            MoveGaryTowardLevel(level);
            m_CurrentLevel = level;
            UpdateInfos();
        }
        else if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, level))
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR, false);
        }
    }

    void UnlockLevel(int level)
    {
        // Turns on the unlocked base of the node and then plays the animation on that node.
        GameObject levelOn = m_Levels[level].Find("Base_On").gameObject;
        levelOn.SetActive(true);

        m_Levels[level].animation.Play();

        SoundHelper.PlayFXSoundByPassJingle(this, SoundType.FXSoundType.FX_GUI_LEVEL_UNLOCKED, false);
    }



    /*
     * Popup repsonses
     */
    private void OnGoBackToMainMenu()
    {
        m_IsActive = false;
        m_Fading = true;
        // With m_Fading set and m_LaunchLevel false, OnFadeOutStart loads "Menus", because this
        // popup is only offered outside the menu scene.
        m_LaunchLevel = false;

        // The same table is reused, so the second notification carries both "state" and
        // "screenID".
        Hashtable param = new Hashtable();

        param.Add("state", MenuScheduler.MenuState.MainMenu);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", param);

        param.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);
    }

    private void OnStayInThisMenu()
    {
        // Restores input after the popup, which left m_IsActive false.
        m_IsActive = true;
    }

    /*
     * Callbacks
     */
    private void OnFadeOutStart()
    {
        // Acts only on a fade this screen started. Clearing the flag makes later fade
        // notifications do nothing.
        if(m_Fading)
        {
            m_Fading = false;
            Hide();

            Hashtable param = new Hashtable();
            if(m_LaunchLevel)
            {
				// The scene name uses one-based numbers: world 1, level 2 loads "ExWorld2_Lvl3".
				param.Add("scene", "ExWorld" + (m_CurrentWorld+1) + "_Lvl" + (m_CurrentLevel+1));
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", param);
            }
            else if(m_IsInMenuScene)
            {
                param.Add("screenID", GUIManager.GUIType.MainMenuGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", param);
            }
            else
            {
                param.Add("scene", "Menus");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", param);
            }

        }
    }
}
