/*
 * Turns this object into a climb point. When the player named "Perso" stands at or below it, an
 * action icon is shown, and activating it hides the player and plays a climb animation. When the
 * animation completes, OnClimbFinished moves the player onto another floor, shows that floor's
 * render data and makes the player crawl. m_IsActive gates the icon, and m_IsClimbing blocks the
 * icon from being offered again during the climb. The object registers itself with DynamicSave so
 * a reset can restore its visuals and flags.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ClimbInteraction")]
public class ClimbInteraction : InteractionBase, IStateObject
{
    public tk2dAnimatedSprite m_ClimbAnimation = null;
    public Floor m_FloorToDisplay = null;
    public GameObject m_RenderDataToDisplay = null;
    /// <summary>
    /// Added to this object's position to place the player after the climb; with the object at
    /// (100, 200, 0) the player lands at (132, 328, 0).
    /// </summary>
    private Vector3 m_Offset = new Vector3(32.0f, 128.0f, 0.0f);

    public IconLoader m_IconLoader = null;
    
    private IconAction m_ActivateInteractionIcon = null;

    private MovingObject m_Player = null;

    private bool m_IsClimbing = false;

    public override void Start()
    {
        base.Start();

        if (m_IconLoader == null)
        {
            // Falls back to a scene search when no loader is assigned in the inspector, since the
            // icon below is created through it.
            m_IconLoader= (IconLoader)GameObject.FindObjectOfType(typeof(IconLoader));
        }

        m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
        
        m_ClimbAnimation.gameObject.SetActive(false);
        m_FloorToDisplay.gameObject.SetActive(false);
        m_RenderDataToDisplay.SetActive(false);

        SaveInitialState();
        // Update does nothing, so the component is switched off once set up.
        enabled = false;
    }

    public override void Update()
    {

    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        m_ActivateInteractionIcon.Click();

        renderer.enabled = false;

        m_Player.DisableMovingAbility();
        m_Player.renderer.enabled = false;

        m_ClimbAnimation.gameObject.SetActive(true);
        m_ClimbAnimation.Play();
        // When the clip ends, OnClimbFinished finishes the move; m_Player must already have been
        // set by OnEnter or OnStay.
        m_ClimbAnimation.animationCompleteDelegate = this.OnClimbFinished;

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", new Hashtable());

        m_IsClimbing = true;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_IN, false);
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
        if (m_IsEnabled == false || obj.name != "Perso" || m_IsActive == true)
        {
            return;
        }

        m_Player = obj;

        // The icon is offered only when the player is at or below this object's height and no
        // climb is running, so a player moved up by the climb is not offered it again.
        if (m_Player.transform.position.y <= transform.position.y && m_IsClimbing == false)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();
        }
    }

    public override void OnExit(MovingObject obj)
    {
        if (m_IsEnabled == false || obj.name != "Perso" || m_IsActive == false)
        {
            return;
        }

        m_IsActive = false;
        m_ActivateInteractionIcon.DeActivate();
    }

    public override void OnStay(MovingObject obj)
    {
        if (m_IsEnabled == false || obj.name != "Perso" || m_IsActive == true)
        {
            return;
        }

        m_Player = obj;

        if (m_Player.transform.position.y <= transform.position.y && m_IsClimbing == false)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();
        }
    }

    private void OnClimbFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        m_ClimbAnimation.gameObject.SetActive(false);
        renderer.enabled = true;

        if (m_FloorToDisplay != null)
        {
            m_FloorToDisplay.gameObject.SetActive(true);
            m_RenderDataToDisplay.SetActive(true);

            Transform playerLayer = m_FloorToDisplay.transform.Find("PlayerLayer");

            // Position is set before reparenting to the floor's "PlayerLayer" child, so it is
            // given in world space.
            m_Player.transform.position = transform.position + m_Offset;
            m_Player.transform.parent = playerLayer;
            m_Player.ChangeFloor( m_FloorToDisplay );

            m_Player.renderer.enabled = true;
            m_Player.EnableMovingAbility();
            m_Player.Crawl(180);

            Item item = m_Player.GetComponent<Item>();
            item.ChangeHeight(0.0f);

            Hashtable datas = new Hashtable();
            datas.Add("playerTransform", m_Player.transform);

            NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerInPipe", datas );

            // Flags are cleared only when a floor was set; without one, only the warning is logged
            // and m_IsClimbing stays true, so the icon is not offered again.
            m_IsActive = false;
            m_IsClimbing = false;
        }
        else
        {
            Debug.LogWarning("No Floor set in climb interaction");
        }
    }

    /// IStateObject
    public void SaveInitialState()
    {
        DynamicSave ds = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
        ds.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        
    }

    public void ResetToInitialState()
    {
        // Restores this object's and the icon's visuals and flags; the floor shown by a finished
        // climb is not hidden here.
        renderer.enabled = true;
        m_ClimbAnimation.gameObject.SetActive(false);
        m_RenderDataToDisplay.SetActive(false);
        m_IsClimbing = false;
        m_ActivateInteractionIcon.DeActivate();
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        renderer.enabled = true;
        m_ClimbAnimation.gameObject.SetActive(false);
        m_RenderDataToDisplay.SetActive(false);
        m_IsClimbing = false;
        m_ActivateInteractionIcon.DeActivate();
        m_IsActive = false;
        OnEnableInteractions();
    }
}
