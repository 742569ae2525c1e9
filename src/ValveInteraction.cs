/*
 * A valve the player activates to release smoke for a while, then stays unusable until a cooldown
 * ends. Entering or staying in range records the player and shows an action icon; Activate turns
 * the player toward the valve, swaps the lights, starts both timers and plays the smoke. Update
 * advances both timers with TimeManager time, ending the smoke and later re-enabling the valve.
 * The object registers with DynamicSave, and both reset methods return it to its starting state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/ValveInteraction")]
public class ValveInteraction : InteractionBase, IStateObject
{
	//Attributs
	public GameObject m_LightOn;
	public GameObject m_LightOff;
	public GameObject m_Smoke;
	public float m_SmokeTime = 3.0f;
	public float m_ActivationTime = 5.0f;
	/// <summary>
	/// A timer value of -1 means stopped; any value of 0 or more is elapsed time in seconds.
	/// </summary>
	private float m_SmokeTimer = -1.0f;
	private float m_ActivationTimer = -1.0f;

	//Cache
	private IconAction m_ActivateInteractionIcon;

	//Reference
	public IconLoader m_IconLoader;
	/// <summary>
	/// Set only by OnEnter or OnStay, so Activate relies on the player having entered range first.
	/// </summary>
	private MovingObject m_Player;

	//Save
	public DynamicSave m_DynamicSave;

	//Time
	public TimeManager m_TimeManager;

	/// <summary>
	/// True during the cooldown; it blocks OnEnter and OnStay from offering the action again.
	/// </summary>
	private bool m_Disabled;

	// Use this for initialization
	public override void Start ()
	{
		base.Start ();

		//Manage Reference
		if(m_IconLoader == null)
		{
			// Fields left empty in the inspector fall back to the first matching object in the
			// scene.
			m_IconLoader = (IconLoader)GameObject.FindObjectOfType(typeof(IconLoader));
		}
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
		}
		if(m_TimeManager == null)
		{
			m_TimeManager = (TimeManager)GameObject.FindObjectOfType(typeof(TimeManager));
		}

		//Manage interaction icon
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		m_LightOn.SetActive (true);
		m_LightOff.SetActive (false);
		m_Smoke.SetActive (false);

		//Save initial state
		SaveInitialState ();
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		if(m_SmokeTimer>=0.0f)
		{
			// With the default 3 s smoke time, the timer climbs from 0 until it reaches 3, then
			// stops, posts OnDeActivateSmoke and hides the smoke.
			m_SmokeTimer += m_TimeManager.GetDeltaTime();
			if(m_SmokeTimer >= m_SmokeTime)
			{
				m_SmokeTimer = -1.0f;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateSmoke");
				m_Smoke.SetActive(false);
			}
		}
		// This timer runs independently; with defaults the smoke ends at 3 s and the valve is
		// usable again at 5 s.
		if(m_ActivationTimer>=0.0f)
		{
			
			m_ActivationTimer += m_TimeManager.GetDeltaTime();
			if(m_ActivationTimer >= m_ActivationTime)
			{
				m_ActivationTimer = -1.0f;
				m_Disabled=false;
				m_LightOn.SetActive (true);
				m_LightOff.SetActive (false);
			}
		}
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		//Icon deactivation
		m_ActivateInteractionIcon.Click ();

		//Orienter le perso
		Vector3 chairCenter = this.renderer.bounds.center;
		Vector3 orientation = chairCenter - m_Player.transform.position;
		// Vector3.Angle is unsigned (0 to 180), so targets on the right are mirrored: a valve
		// straight right gives 90, turned into 270, while one straight left stays 90.
		float angle = Vector3.Angle (orientation, Vector3.down);
		if(orientation.x > 0)
		{
			angle = 360.0f - angle;
		}
		
		//Faire jouer l'action au joueur
		m_Player.PlayGenericAction (angle, null);		
		
		//Debut du timer pour desactiver le smoke
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateSmoke");
		m_LightOn.SetActive(false);
		m_LightOff.SetActive(true);
		m_SmokeTimer = 0.0f;
		// Both timers start together from zero, which is what makes the smoke and cooldown share a
		// start.
		m_ActivationTimer = 0.0f;

		//Fumer
		m_Disabled=true;
		m_Smoke.SetActive(true);
		tk2dAnimatedSprite[] anims = m_Smoke.GetComponentsInChildren<tk2dAnimatedSprite> ();
		foreach(tk2dAnimatedSprite anim in anims)
		{
			anim.Play();		
		}
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS3_SMOKE, false);
	}

	
	public override void DeActivate(bool playerActivation)
	{
		//Don't do anything when the interaction is dropped
	}
	
	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}
	
	//////////////////////////////////////////////////////////
	// Events
	//////////////////////////////////////////////////////////
	public override void OnEnter(MovingObject obj)
	{
		// Only the object named "Perso" can trigger the valve, and not while it is already offered
		// or cooling down.
		if (m_IsEnabled == false || obj.name != "Perso" || m_IsActive || m_Disabled)
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;

		//On active l'action
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit(MovingObject obj)
	{
		// Unlike OnEnter, leaving does not check m_Disabled, so the icon is hidden even during
		// cooldown.
		if (m_IsEnabled == false || obj.name != "Perso" || !m_IsActive)
		{
			return;
		}
		
		m_IsActive = false;
		
		//On desactive l'action
		m_ActivateInteractionIcon.DeActivate();		
	}
	
	public override void OnStay(MovingObject obj)
	{
		// Mirrors OnEnter so a player still standing in range when the cooldown ends gets the icon
		// back.
		if (m_IsEnabled == false || obj.name != "Perso" || m_IsActive || m_Disabled)
		{
			return;
		}
		
		m_IsActive = true;
		m_Player = obj;
		
		//On active l'action
		m_ActivateInteractionIcon.Activate();
	}


	//////////////////////////////////////////////////////////
	// SAVES
	//////////////////////////////////////////////////////////

	public void SaveInitialState()
	{
		// Sauvegarder l'etat initial
		m_DynamicSave.AddStateObject (this);		
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		//Rien a sauvegarder
	}
	
	public void ResetToInitialState()
	{
		// Reset interaction values
		m_Disabled = false;
		// Stopping both timers here cancels any smoke or cooldown in progress at reset.
		m_SmokeTimer = -1.0f;
		m_ActivationTimer = -1.0f;
		m_ActivateInteractionIcon.DeActivate ();
		m_LightOn.SetActive (true);
		m_LightOff.SetActive (false);
		m_Smoke.SetActive (false);
		m_IsActive = false;
		OnEnableInteractions();
	}
	public void ResetToPreviousState()
	{
		// Reset interaction values
		m_Disabled = false;
		// Does the same as ResetToInitialState, since SaveState stores nothing to restore.
		m_SmokeTimer = -1.0f;
		m_ActivationTimer = -1.0f;
		m_ActivateInteractionIcon.DeActivate ();
		m_LightOn.SetActive (true);
		m_LightOff.SetActive (false);
		m_Smoke.SetActive (false);
		m_IsActive = false;
		OnEnableInteractions();
	}
}
