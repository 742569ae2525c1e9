/*
 * An interaction that shows an animated sprite while active and hides it when deactivated or
 * reset. On start it registers with DynamicSave, hides the sprite and disables its own Update,
 * since it needs no per-frame work.
 */
using UnityEngine;

public class WashbasinInteraction : InteractionBase, IStateObject
{
	//Attributs
	public GameObject m_AnimatedSprite;
	
	//Save
	public DynamicSave m_DynamicSave;

	// Use this for initialization
	public override void Start ()
	{
		base.Start ();

		//Manage Reference
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
		}

		//Save initial state
		SaveInitialState();

		if(m_AnimatedSprite!=null)
		{
			m_AnimatedSprite.SetActive(false);
		}

		// Disabling the component stops Unity from calling Update on it.
		enabled = false;
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		if(m_AnimatedSprite!=null)
		{
			m_AnimatedSprite.SetActive(true);
		}
	}
	
	public override void DeActivate(bool playerActivation)
	{
		if(m_AnimatedSprite!=null)
		{
			m_AnimatedSprite.SetActive(false);
		}
	}
	
	public override Vector2 GetActualInteractivePoint()
	{
		InteractiveObject interactiveObject = GetComponent<InteractiveObject> ();
		if(interactiveObject!=null)
		{
			// Prefers the interactive point of a sibling InteractiveObject, falling back to this
			// object's position when none is attached.
			return interactiveObject.GetInteractivePoint();
		}
		return transform.position;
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
		//Animated image disabled
		if(m_AnimatedSprite != null)
		{
			m_AnimatedSprite.SetActive (false);
		}

		// Both resets clear the active flag and re-enable interactions, because SaveState keeps no
		// state to restore.
		m_IsActive = false;
		OnEnableInteractions();
	}
	public void ResetToPreviousState()
	{
		//Animated image disabled
		if(m_AnimatedSprite != null)
		{
			m_AnimatedSprite.SetActive (false);
		}

		m_IsActive = false;
		OnEnableInteractions();
	}
}
