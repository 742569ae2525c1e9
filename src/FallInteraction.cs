/*
 * A trap floor that drops the player to another floor. On entry it freezes "Perso", pauses its
 * sprite and shows a question icon. After one second of smoothed time it hides the player and the
 * current floor, swaps to the broken sprite and plays the fall animation. When the fall ends, the
 * player is placed on m_FloorToGo at a fixed offset and play resumes. The broken flag is saved and
 * restored through DynamicSave.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/FallInteraction")]
public class FallInteraction : InteractionBase, IStateObject
{
    public tk2dAnimatedSprite m_FallAnimation;
    public GameObject m_BrokenVersion;
    public Floor m_FloorToGo;
    public Floor m_FloorToHide;
    public GameObject m_RenderDataToHide;
    public DynamicSave m_DynamicSave;
    public IconLoader m_IconLoader;
    public TimeManager m_TimeManager;

    /// <summary>
    /// Offset from this object's position where the player lands on the destination floor.
    /// </summary>
    private Vector3 m_Offset = new Vector3(32.0f, -83.0f, 0.0f);
    /// <summary>
    /// -1 means idle; any value of zero or more counts toward the one-second delay in Update.
    /// </summary>
    private float m_FallTimer = -1.0f;

    private BaseIcon m_QuestionIcon = null;
    private MovingObject m_Player = null;
    /// <summary>
    /// Becomes true in Fall, and only the state methods set it back.
    /// </summary>
    private bool m_Broken = false;

    public override void Start()
    {
        base.Start();
        m_FallAnimation.gameObject.SetActive(false);
        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.renderer.enabled = false;
        }
        else
        {
            Debug.LogWarning("No Broken Version set for FallInteraction : " + name);
        }
        if (m_IconLoader == null)
        {
            m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
        }
        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        }
        if (m_TimeManager == null)
        {
            m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
        }
        m_QuestionIcon = m_IconLoader.InstantiateIcon("Pop_Question").GetComponent<BaseIcon>();
        // The icon is created once and kept at (32, 85) relative to this object.
        m_QuestionIcon.Initialize(gameObject, new Vector2(32.0f, 85.0f));
        m_QuestionIcon.gameObject.SetActive(false); 

        SaveInitialState();
    }

    public override void Update()
    {
        if (m_FallTimer >= 0.0f)
        {
            // Counts smoothed time from TimeManager. For example, about 60 steps of 0.0167 reach
            // the 1.0 threshold.
            m_FallTimer += m_TimeManager.GetSmoothDeltaTime();
            if (m_FallTimer >= 1.0f)
            {
                tk2dAnimatedSprite persoSprite = m_Player.GetComponent<tk2dAnimatedSprite>();
                // Undoes the pause from Activate, so the player's sprite runs again before it is
                // hidden.
                persoSprite.Resume();
                Fall();

                m_FallTimer = -1.0f;
            }
        }
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Both parameters are ignored. This needs m_Player, which only OnEnter sets.
        m_FallTimer = 0.0f;
        m_QuestionIcon.gameObject.SetActive(true);
        // Movement stays disabled until OnFallFinished enables it again.
        m_Player.DisableMovingAbility();
        tk2dAnimatedSprite persoSprite = m_Player.GetComponent<tk2dAnimatedSprite>();
        persoSprite.Pause();
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_FALL, false);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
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
        if (!m_IsEnabled || obj.name != "Perso" || m_IsActive)
        {
            return;
        }
        m_Player = obj;
        m_IsActive = true;
        Activate(true);
    }
    
    public override void OnExit(MovingObject obj)
    {
        if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
        {
            return;
        }
        // Leaving only clears m_IsActive; it does not stop a fall already under way.
        m_IsActive = false;
    }
    
    public override void OnStay(MovingObject obj)
    {        
    }

    private void Fall()
    {
        m_QuestionIcon.gameObject.SetActive(false);
        renderer.enabled = false;
        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.renderer.enabled = true;
        }
        // The player and the floor above are hidden, so only the fall animation shows.
        m_Player.renderer.enabled = false;
        m_FloorToHide.gameObject.SetActive(false);
        m_RenderDataToHide.SetActive(false);

        m_FallAnimation.gameObject.SetActive(true);
        m_FallAnimation.Play();
        m_FallAnimation.animationCompleteDelegate = OnFallFinished;
        m_Broken = true;
    }

    private void OnFallFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        m_FallAnimation.gameObject.SetActive(false);
        
        if (m_FloorToGo != null)
        {
            // The player changes floor before it is moved and reparented under the destination's
            // "PlayerLayer" child.
            m_Player.ChangeFloor(m_FloorToGo);
            Transform actualPlayerLayerParent = m_FloorToGo.transform.Find("PlayerLayer");

            m_Player.transform.position = transform.position + m_Offset;
            m_Player.transform.parent = actualPlayerLayerParent;
            m_Player.renderer.enabled = true;
            m_Player.EnableMovingAbility();
            m_Player.EndCrawl();
            Item obj = m_Player.GetComponent<Item>();
            // The player starts at height 0 on the new floor.
            obj.ChangeHeight(0.0f);
            // Cleared only when a destination floor exists; otherwise m_IsActive stays true and
            // blocks OnEnter.
            m_IsActive = false;
        }
        else
        {
            Debug.LogWarning("No Floor set in fall interaction");
        }
        // These notifications are posted even when no destination floor is set.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerOutPipe");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
    }

    class State
    {
        public bool m_Broken;
    }
    private State m_PreviousState = null;

    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        // One State object is reused across saves.
        if (m_PreviousState == null)
        {
            m_PreviousState = new State();
        }
        m_PreviousState.m_Broken = m_Broken;
    }

    public void ResetToInitialState()
    {
        m_Broken = false;
        renderer.enabled = true;
        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.renderer.enabled = false;
        }
        m_QuestionIcon.gameObject.SetActive(false);
        m_FallTimer = -1.0f;
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        // Needs a previous SaveState call; otherwise m_PreviousState is null.
        m_Broken = m_PreviousState.m_Broken;
        if (m_BrokenVersion != null && m_Broken)
        {
            renderer.enabled = false;
            m_BrokenVersion.renderer.enabled = true;
        }
        else if (m_BrokenVersion != null)
        {
            renderer.enabled = true;
            m_BrokenVersion.renderer.enabled = false;
        }
        m_FallTimer = -1.0f;
        // This block decides the final visibility of this renderer whether or not a broken version
        // exists. For example, broken with no broken version skips the block above and still hides
        // it here.
        if (m_Broken)
        {
            renderer.enabled = false;
        }
        else
        {
            renderer.enabled = true;
        }
        m_QuestionIcon.gameObject.SetActive(false);
        m_IsActive = false;
        OnEnableInteractions();
    }    
}
