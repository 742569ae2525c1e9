/*
 * A server is destroyed by the player pushing it repeatedly. When "Perso" is in range, an action
 * icon appears, and which side it stands on picks the push direction. Activate starts the player's
 * push and disables interactions and inventory. The broadcast OnPushFinished then plays a hit
 * animation, increments the hit count, shows damage stages and posts OnServerHit, or, once
 * m_HitLimit is reached, shows the wreck, plays the explosion and posts OnServerDestroyed.
 * OnHitFinished hands control back to the player. SaveState records nothing, so both resets return
 * the server to undamaged.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ServerInteraction")]
public class ServerInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Pushes needed to destroy the server; with 5, hits 1 and 2 show damage stages, 3 and 4 only
	/// post OnServerHit, and the 5th destroys it.
	/// </summary>
	public int m_HitLimit = 5;
	public int m_ID;
	public tk2dAnimatedSprite m_LeftHit;
	public tk2dAnimatedSprite m_RightHit;
	public GameObject m_Damaged1;
	public GameObject m_Damaged2;
	public GameObject m_Damaged3;
	public GameObject m_DestroyedVersion;
	public tk2dAnimatedSprite m_FinalExplosion;
	public tk2dAnimatedSprite m_HitAnimation;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;
	private IconAction m_ActivateInteractionIcon;
	private int m_HitCount;
	/// <summary>
	/// True when the player stands left of the server; it sets the push direction and which hit
	/// sprite plays.
	/// </summary>
	private bool m_LeftSide = true;
	private bool m_Destroyed;
	
	/// <summary>
	/// Set by Activate and cleared by OnPushFinished, so push notifications this server did not
	/// start are ignored.
	/// </summary>
	private bool m_Pushing;
	/// <summary>
	/// Captured on entry and used by Activate and OnHitFinished, so Activate needs a prior OnEnter
	/// or OnStay.
	/// </summary>
	private MovingObject m_Player;
	
	public override void Start()
	{
		base.Start();

		if (m_IconLoader == null)
		{
			m_IconLoader = (IconLoader) FindObjectOfType(typeof(IconLoader));
		}

		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		}
		
		// One action icon per server, placed at m_IconPosition.
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		m_LeftHit.gameObject.SetActive(false);
		m_RightHit.gameObject.SetActive(false);
		m_Damaged1.SetActive(false);
		m_Damaged2.SetActive(false);
		m_Damaged3.SetActive(false);
		m_DestroyedVersion.SetActive(false);
		m_FinalExplosion.gameObject.SetActive(false);
		m_HitAnimation.gameObject.SetActive(false);

		NotificationCenter.DefaultCenter.AddObserver(this, "OnPushFinished");
		
		SaveInitialState();
		
		enabled = false;
	}

	public override void Update()
	{
	}
	
	public bool IsDestroyed()
	{
		return m_Destroyed;
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_Player.Push(m_LeftSide);
		m_Pushing = true;
		m_ActivateInteractionIcon.Click();
		
		Hashtable data = new Hashtable();
		// Both stay disabled until OnHitFinished re-enables them after the hit animation.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	public override void DeActivate(bool playerActivation)
	{
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		return transform.position;
	}
	
	public override void OnEnter(MovingObject obj)
	{
		// A destroyed server no longer offers the action icon.
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_Destroyed)
		{
			return;
		}
		
		m_Player = obj;
		
		// An equal x counts as the right side.
		if (m_Player.transform.position.x < transform.position.x)
		{
			m_LeftSide = true;
		}
		else
		{
			m_LeftSide = false;
		}
		
		m_IsActive = true;
		
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
		{
			return;
		}
		
		m_IsActive = false;
		
		m_ActivateInteractionIcon.DeActivate();
	}
	
	public override void OnStay(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_Destroyed)
		{
			return;
		}
		
		m_Player = obj;
		
		if (m_Player.transform.position.x < transform.position.x)
		{
			m_LeftSide = true;
		}
		else
		{
			m_LeftSide = false;
		}
		
		m_IsActive = true;
		
		m_ActivateInteractionIcon.Activate();
	}
	
	private void OnPushFinished()
	{
		// OnPushFinished reaches every server; only the one that started the push goes on.
		if (!m_Pushing)
		{
			return;
		}
		
		m_Pushing = false;
		if (m_LeftSide)
		{
			if (m_LeftHit != null)
			{
				m_LeftHit.gameObject.SetActive(true);
				m_LeftHit.Play();
				m_LeftHit.animationCompleteDelegate = OnHitFinished;
			}
			else
			{
				OnHitFinished(null, 0);
			}
		}
		else
		{			
			if (m_RightHit != null)
			{
				m_RightHit.gameObject.SetActive(true);
				m_RightHit.Play();
				m_RightHit.animationCompleteDelegate = OnHitFinished;
			}
			else
			{
				OnHitFinished(null, 0);
			}
		}
		
		// Counted after the hit starts and then compared with the limit below.
		m_HitCount++;
		
		m_HitAnimation.gameObject.SetActive(true);
		m_HitAnimation.Play();
		m_HitAnimation.animationCompleteDelegate = OnServerHitFinished;
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_DISTRIBUTOR);
		
		Hashtable data = new Hashtable();
		data.Add("serverID", m_ID);
		
		// E.g. with limit 5 and count 3, neither damage stage changes and OnServerHit is posted.
		if (m_HitCount < m_HitLimit)
		{
			if (m_HitCount == 1)
			{
				m_Damaged1.SetActive(true);
			}
			else if (m_HitCount == 2)
			{	
				m_Damaged2.SetActive(true);
			}
				
			NotificationCenter.DefaultCenter.PostNotification(this, "OnServerHit", data);
		}
		else
		{
			// Entry is blocked once m_Destroyed is set, so this branch runs once per destruction.
			m_Damaged3.SetActive(true);
			m_DestroyedVersion.SetActive(true);
			
			m_FinalExplosion.gameObject.SetActive(true);
			m_FinalExplosion.animationCompleteDelegate = OnFinalExplosionFinished;
			m_FinalExplosion.Play();
			
			m_Destroyed = true;
			
			NotificationCenter.DefaultCenter.PostNotification(this, "OnServerDestroyed", data);
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS2_SERVER_DESTROYED);
		}
	}
	
	/// <summary>
	/// Shared by both hit sprites, so it hides both, whichever one played.
	/// </summary>
	private void OnHitFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		m_LeftHit.gameObject.SetActive(false);
		m_RightHit.gameObject.SetActive(false);
		m_Player.EnableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	
	private void OnServerHitFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		m_HitAnimation.gameObject.SetActive(false);
	}
	
	private void OnFinalExplosionFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		m_FinalExplosion.gameObject.SetActive(false);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	public void ResetToInitialState()
	{
		// Clears all damage, including the destroyed flag, so the server can be pushed again.
		m_HitCount = 0;
		m_Destroyed = false;
		
		renderer.enabled = true;
		m_Damaged1.SetActive(false);
		m_Damaged2.SetActive(false);
		m_Damaged3.SetActive(false);
		m_DestroyedVersion.SetActive(false);
		m_HitAnimation.gameObject.SetActive(false);
		m_FinalExplosion.gameObject.SetActive(false);
		m_LeftHit.gameObject.SetActive(false);
		m_RightHit.gameObject.SetActive(false);
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		// Same full repair as ResetToInitialState, since no snapshot is kept.
		m_HitCount = 0;
		m_Destroyed = false;
		
		renderer.enabled = true;
		m_Damaged1.SetActive(false);
		m_Damaged2.SetActive(false);
		m_Damaged3.SetActive(false);
		m_DestroyedVersion.SetActive(false);
		m_HitAnimation.gameObject.SetActive(false);
		m_FinalExplosion.gameObject.SetActive(false);
		m_LeftHit.gameObject.SetActive(false);
		m_RightHit.gameObject.SetActive(false);
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
}
