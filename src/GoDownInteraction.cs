/*
 * Lets the player climb down a pipe edge. When "Perso" is in the trigger at or above this object's
 * height, it shows an action icon and posts OnEnterBorderPipe. Activate then hides the player and
 * plays the descent animation. When the animation ends, the player is moved onto m_FloorToGo at a
 * fixed offset and the old floor is hidden. Nothing is saved, so both reset methods return the
 * same idle state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/GoDownInteraction")]
public class GoDownInteraction : InteractionBase, IStateObject
{
    public tk2dAnimatedSprite m_GoDownAnimation;
    public Floor m_FloorToGo;
    public Floor m_FloorToHide;
    public GameObject m_RenderDataToHide;
    public IconLoader m_IconLoader;

    /// <summary>
    /// Offset from this object's position where the player appears on the destination floor.
    /// </summary>
    private Vector3 m_Offset = new Vector3(32.0f, -19.0f, 0.0f);
    private IconAction m_ActivateInteractionIcon = null;
    private MovingObject m_Player = null;
    /// <summary>
    /// True from Activate until the descent finishes; it stops the icon from being armed again
    /// during the descent.
    /// </summary>
    private bool m_GoDown = false;

    public override void Start()
    {
        base.Start();
        if (m_IconLoader == null)
        {
            m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
        }
        // The icon is placed with m_IconPosition, which the base class supplies.
        m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
        m_GoDownAnimation.gameObject.SetActive(false);

        SaveInitialState();
        // The Update override is empty, so the component is turned off.
        enabled = false;
    }

    public override void Update()
    {
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Both parameters are ignored. This needs m_Player, which OnEnter or OnStay sets.
        m_ActivateInteractionIcon.Click();
        renderer.enabled = false;
        m_Player.DisableMovingAbility();
        m_Player.renderer.enabled = false;
        m_GoDown = true;

        m_GoDownAnimation.gameObject.SetActive(true);
        m_GoDownAnimation.Play();
        m_GoDownAnimation.animationCompleteDelegate = OnGoDownFinished;
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_OUT, false);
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
        // Arms the pipe only when the player is at or above it. For example, a player at y 100
        // with the pipe at y 80 arms it, while a player at y 60 does not.
        if (m_Player.transform.position.y >= transform.position.y && !m_GoDown)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();
            NotificationCenter.DefaultCenter.PostNotification(this, "OnEnterBorderPipe");
        }
    }
    
    public override void OnExit(MovingObject obj)
    {
        if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
        {
            return;
        }
        m_IsActive = false;
        m_ActivateInteractionIcon.DeActivate();
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLeaveBorderPipe");
    }
    
    public override void OnStay(MovingObject obj)
    {
        // Repeats the check every stay, so a player who climbs above the pipe while inside the
        // trigger can still arm it.
        if (!m_IsEnabled || obj.name != "Perso" || m_IsActive)
        {
            return;
        }
        m_Player = obj;
        if (m_Player.transform.position.y >= transform.position.y && !m_GoDown)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();
            NotificationCenter.DefaultCenter.PostNotification(this, "OnEnterBorderPipe");
        }
    }

    private void OnGoDownFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        m_GoDownAnimation.gameObject.SetActive(false);
        // The pipe sprite is shown again once the animation hides itself.
        renderer.enabled = true;
        if (m_FloorToGo != null)
        {
            Transform actualPlayerLayerParent = m_FloorToGo.transform.Find("PlayerLayer");

            m_Player.transform.position = transform.position + m_Offset;            
            m_Player.transform.parent = actualPlayerLayerParent;
            m_Player.ChangeFloor(m_FloorToGo);
            m_Player.renderer.enabled = true;
            m_Player.EnableMovingAbility();
            m_Player.EndCrawl();
            Item obj = m_Player.GetComponent<Item>();
            obj.ChangeHeight(0.0f);

            m_FloorToHide.gameObject.SetActive(false);
            m_RenderDataToHide.SetActive(false);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerOutPipe");
            m_GoDown = false;
            // Cleared only when a destination floor exists; otherwise the pipe stays blocked.
            m_IsActive = false;
        }
        else
        {
            Debug.LogWarning("No Floor set in godown interaction");
        }
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
    }


    public void SaveInitialState()
    {
        // DynamicSave is looked up here, not stored in a field.
        DynamicSave dynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        dynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {

    }

    public void ResetToInitialState()
    {        
        renderer.enabled = true;
        m_GoDownAnimation.gameObject.SetActive(false);
        m_RenderDataToHide.SetActive(false);
        m_ActivateInteractionIcon.DeActivate();
        m_GoDown = false;
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        renderer.enabled = true;
        m_GoDownAnimation.gameObject.SetActive(false);
        m_RenderDataToHide.SetActive(false);
        m_ActivateInteractionIcon.DeActivate();
        m_GoDown = false;
        m_IsActive = false;
        OnEnableInteractions();
    }
}
