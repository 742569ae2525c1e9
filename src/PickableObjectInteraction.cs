/*
 * Lets the player pick an object up by clicking its action icon. Start fills in missing
 * references, creates the "Pop_Action" icon, registers with the DynamicSave and disables the
 * component. When the character named "Perso" enters or stays nearby, the icon shows. Activate
 * posts OnAddItemToInventory and either requests the donut's removal or hides the object. The
 * picked flag is saved and reset, so the object reappears on retry and returns to its saved state
 * on game over.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// An object the player picks into the inventory with its action icon; a donut is taken off the floor by the DonutsManager.
/// </summary>
[AddComponentMenu("Scripts/Interaction/PickableObjectInteraction")]
public class PickableObjectInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Item name sent to the inventory. An empty value falls back to the GameObject's name.
	/// </summary>
	public string m_ObjectName;
	public GameObject m_AnimatedObject;
	public Item m_Item;
	public Item m_AnimatedItem;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;
	public GameManager m_GameManager;

	private IconAction m_ActivateInteractionIcon;
	private bool m_Picked = false;
	private bool m_PreviousPicked = false;

	public override void Start()
	{
		base.Start();
		if (m_IconLoader == null)
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		if (string.IsNullOrEmpty(m_ObjectName))
			m_ObjectName = name;

		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		SaveInitialState();
		enabled = false;
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_ActivateInteractionIcon.Click();
		m_IsActive = false;

		Hashtable data = new Hashtable();
		data.Add("itemName", m_ObjectName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddItemToInventory", data);

		// Donuts are matched by substring. A donut is never flagged as picked, so any reset leaves
		// it active; its removal is left to the OnRemoveDonut listener.
		if (m_ObjectName.Contains("Donut"))
		{
			Hashtable donut = new Hashtable();
			donut.Add("donutTransform", transform);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveDonut", donut);
		}
		else
		{
			m_Picked = true;
			gameObject.SetActive(false);
		}
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		OnStay(obj);
	}

	public override void OnStay(MovingObject obj)
	{
		// The m_IsActive check keeps the icon from being activated again on every stay call.
		if (!m_IsEnabled || m_IsActive || obj.name != "Perso")
			return;
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}

	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || !m_IsActive || obj.name != "Perso")
			return;
		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousPicked = m_Picked;
	}

	public void ResetToInitialState()
	{
		m_Picked = false;
		// RestoreState shows the object again unless it was picked, resets the icon and re-enables
		// the interactions.
		RestoreState();
	}

	public void ResetToPreviousState()
	{
		m_Picked = m_PreviousPicked;
		RestoreState();
	}

	private void RestoreState()
	{
		gameObject.SetActive(!m_Picked);
		m_ActivateInteractionIcon.Reset();
		m_IsActive = false;
		OnEnableInteractions();
	}
}
