/*
 * Finishes a level when "Perso" touches the door. It shows the open door, pauses the game and
 * works out where to go next. After m_WaitTime seconds Update asks for the fade screen. When the
 * fade-out starts, OnFadeOutStart opens the unlock screen in the menu scene, loads the final
 * scene, or hides the in-game screens and shows level selection. Flags set in Activate pick that
 * branch, and m_Fading limits the handler to the fade this door requested.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/EndLevelDoorInteraction")]
public class EndLevelDoorInteraction : InteractionBase
{
    public GameObject m_OpenedDoor;
    public GameManager m_GameManager;
    public TimeManager m_TimeManager;
    
    /// <summary>
    /// Seconds between opening the door and asking for the fade.
    /// </summary>
    public float m_WaitTime = 1.0f;
    /// <summary>
    /// -1 means idle; any value of zero or more is a running timer.
    /// </summary>
    private float m_WaitTimer = -1.0f;
    private bool m_Fading = false;
    private bool m_WasActivated = false;
    private bool m_DisplayUnlockScreen = false;
    private bool m_EndGame = false;

    public override void Start()
    {
        base.Start();
        m_OpenedDoor.SetActive(false);
        if (m_GameManager == null)
        {
            m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
        }
        if (m_TimeManager == null)
        {
            m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
        }
        
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }
    
    public override void Update()
    {
        if (m_WaitTimer >= 0.0f)
        {
            m_WaitTimer += Time.deltaTime;
            if (m_WaitTimer >= m_WaitTime)
            {
                // Set before the fade screen is requested, so that OnFadeOutStart recognises this
                // door's fade.
                m_Fading = true;

                Hashtable screenParams = new Hashtable();
                screenParams.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", screenParams);
                // Returns the timer to idle, so the fade is requested only once.
                m_WaitTimer = -1.0f;
            }
        }
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Nothing here clears this flag, so the door works once.
        if (m_WasActivated)
        {
            return;
        }
        m_WasActivated = true;
        renderer.enabled = false;

        m_OpenedDoor.SetActive(true);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLevelFinished");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
        
        Hashtable newLevelParams = new Hashtable();
        m_DisplayUnlockScreen = false;
        m_EndGame = false;
        InAppPurchase iap = (InAppPurchase)FindObjectOfType(typeof(InAppPurchase));
        // The world is made zero-based so that it can be compared with Profile.WORLD_COUNT - 1;
        // the level is used as returned.
        int world = m_GameManager.GetCurrentWorld() - 1;
        int level = m_GameManager.GetCurrentLevel();
        // A player without the full game who reaches world index 0, level 4, is sent to the unlock
        // screen instead of level selection.
        if (iap != null && !iap.IsFullGameUnlocked() && world == 0 && level == 4)
        {
            m_DisplayUnlockScreen = true;
        }
        else if (level == Profile.LEVELS_PER_WORLD)
        {
            // After the last level of a world, selection moves to level 0 of the next world. For
            // example, world 1 at LEVELS_PER_WORLD becomes world 2, level 0. In the last world,
            // the game ends instead.
            if (world != Profile.WORLD_COUNT - 1)
            {
                level = 0;
                world++;
                newLevelParams.Add("world", world);
                newLevelParams.Add("level", level);
                newLevelParams.Add("isInMenuScene", false);
                newLevelParams.Add("progressAnim", true);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", newLevelParams);
            }
            else
            {
                m_EndGame = true;
            }
        }
        else
        {
            // Otherwise the current world and level are passed on unchanged, with the progress
            // animation turned on.
            newLevelParams.Add("world", world);
            newLevelParams.Add("level", level);
            newLevelParams.Add("isInMenuScene", false);
            newLevelParams.Add("progressAnim", true);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", newLevelParams);
        }
        // Starts the wait that Update counts toward m_WaitTime.
        m_WaitTimer = 0.0f;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_ENDLEVELDOOR_OPEN, false);
    }

    public override void DeActivate(bool playerActivation)
    {        
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {        
        if (obj.name == "Perso")
        {
            Activate(true);
        }
    }

    private void OnFadeOutStart()
    {
        // Ignores fade-outs that this door did not request, and handles its own only once.
        if (m_Fading)
        {
            m_Fading = false;
            
            Hashtable hideScreenParam = new Hashtable();
            Hashtable displayParams = new Hashtable();
            if (m_DisplayUnlockScreen)
            {
                displayParams.Add("state", MenuScheduler.MenuState.UnlockScreen);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", displayParams);
                // The same table now holds both "state" and "scene" when it is sent to
                // OnLoadScene.
                displayParams.Add("scene", "Menus");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", displayParams);
            }
            else
            {
                // One table is reused, and the indexer overwrites "screenID" between posts to hide
                // each in-game screen in turn.
                hideScreenParam.Add("screenID", GUIManager.GUIType.IngameGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hideScreenParam);
                hideScreenParam["screenID"] = GUIManager.GUIType.InventoryGUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hideScreenParam);
                hideScreenParam["screenID"] = GUIManager.GUIType.Boss1GUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hideScreenParam);
                hideScreenParam["screenID"] = GUIManager.GUIType.Boss3GUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hideScreenParam);
                if (m_EndGame)
                {
                    // The scene key is added next to the last "screenID" value.
                    hideScreenParam.Add("scene", "ExWorld5_Lvl1");
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", hideScreenParam);
                }
                else
                {
                    // Level selection uses the parameters that Activate posted earlier.
                    hideScreenParam["screenID"] = GUIManager.GUIType.LevelSelectionGUI;
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hideScreenParam);
                }
            }
        }
    }
}
