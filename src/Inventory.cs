/*
 * Keeps the player's three inventory slots and updates them in response to notifications. Awake
 * reads which items are always active from a text table. Add and remove notifications then fill or
 * empty slots, record use in the profile and post OnInventoryChanged. Picking up Inv_Blade creates
 * a BladeLauncher, and Update keeps the blade slot's icon in step with it. Slots are copied on
 * save, emptied on retry and restored from the copy on game over.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's 3 inventory slots.
/// <para> Items come and go by OnAddItemToInventory / OnRemoveItemFromInventory; the data file Resources/InventoryItems lists the items usable anywhere. </para>
/// <para> The slots follow the level's save: a retry empties them, a game over gives back the saved ones. </para>
/// </summary>
[AddComponentMenu("Scripts/Game/Inventory")]
public class Inventory : MonoBehaviour, IStateObject
{
	/// <summary>
	/// One slot. An m_Name of "None" marks it as empty.
	/// </summary>
	public class InventoryItem
	{
		public string m_Name = "None";
		public int m_Count;
		public bool m_Locked;
		public bool m_AlwaysActive;
		public bool m_Changed;
		public string m_CurrentIcon;
		public string m_ActivationIcon;
		public string m_DeActivationIcon;

		public InventoryItem Copy()
		{
			// A shallow copy, but every field is a string, int or bool, so the copies share
			// nothing mutable.
			return (InventoryItem)MemberwiseClone();
		}
	}

	/// <summary>
	/// There are always three slots; ResetToInitialState and CommitItemRemoval keep that length.
	/// </summary>
	private InventoryItem[] m_Items = { new InventoryItem(), new InventoryItem(), new InventoryItem() };
	private InventoryItem[] m_PreviousItems;
	private List<string> m_AlwaysActiveItems = new List<string>();
	private BladeLauncher m_BladeLauncher;

	void Awake()
	{
		TextAsset table = (TextAsset)Resources.Load("InventoryItems", typeof(TextAsset));
		foreach (string line in table.text.Split('\n'))
		{
			// Trim drops a trailing '\r' before splitting on single spaces. A line "Inv_Key
			// always" marks Inv_Key as always active; any other line is skipped.
			string[] columns = line.Trim().Split(' ');
			if (columns.Length == 2 && columns[1] == "always")
				m_AlwaysActiveItems.Add(columns[0]);
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddItemToInventory");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRemoveItemFromInventory");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
	}

	void Start()
	{
		SaveInitialState();
	}

	void Update()
	{
		if (m_BladeLauncher == null || !m_BladeLauncher.IsActivated())
			return;

		// Runs only while a launcher is activated and a slot holds the blade.
		InventoryItem blade = System.Array.Find(m_Items, item => item.m_Name == "Inv_Blade");
		string icon = m_BladeLauncher.GetBladeIcon();
		if (blade != null && blade.m_CurrentIcon != icon)
		{
			System.Collections.Hashtable data = new System.Collections.Hashtable();
			data.Add("itemName", "Inv_Blade");
			// Posts only when the launcher's icon differs from the slot's current icon. The
			// activation icon requests activation; any other icon requests deactivation.
			NotificationCenter.DefaultCenter.PostNotification(this, icon == blade.m_ActivationIcon ? "OnActivateInventoryItem" : "OnDeactivateInventoryItem", data);
		}
	}

	public InventoryItem GetItem(int index)
	{
		if (index < 0 || index >= m_Items.Length)
			return null;
		return m_Items[index];
	}

	/// <summary>Closes the gap left by a removed item once its removal animation is over</summary>
	public void CommitItemRemoval()
	{
		List<InventoryItem> items = new List<InventoryItem>();
		foreach (InventoryItem item in m_Items)
		{
			// Keeps the non-empty slots in order and pads with empty ones, so [A, None, B] becomes
			// [A, B, None].
			if (item.m_Name != "None")
				items.Add(item);
		}
		while (items.Count < m_Items.Length)
			items.Add(new InventoryItem());
		m_Items = items.ToArray();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	public void SaveInitialState()
	{
		((DynamicSave)FindObjectOfType(typeof(DynamicSave))).AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		// Copies slot by slot, so later changes to the live items do not alter the snapshot.
		m_PreviousItems = System.Array.ConvertAll(m_Items, item => item.Copy());
	}

	public void ResetToInitialState()
	{
		m_Items = new InventoryItem[] { new InventoryItem(), new InventoryItem(), new InventoryItem() };
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	public void ResetToPreviousState()
	{
		// Copies again so the same snapshot can serve a later game over.
		m_Items = System.Array.ConvertAll(m_PreviousItems, item => item.Copy());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	private void OnAddItemToInventory(NotificationCenter.Notification notif)
	{
		string itemName = (string)notif.data["itemName"];
		// An item already held stacks in its slot. Otherwise it takes the first empty slot, and
		// when all three slots are full the pickup is dropped with no notification.
		InventoryItem item = System.Array.Find(m_Items, slot => slot.m_Name == itemName);
		if (item == null)
		{
			item = System.Array.Find(m_Items, slot => slot.m_Name == "None");
			if (item == null)
				return;
			item.m_Name = itemName;
			item.m_Count = 0;
			item.m_Locked = false;
			item.m_AlwaysActive = m_AlwaysActiveItems.Contains(itemName);
			// Icon names come from the item name: "Inv_Blade" gives "Inv_Blade_On" and
			// "Inv_Blade_Off".
			item.m_ActivationIcon = itemName + "_On";
			item.m_DeActivationIcon = itemName + "_Off";
			item.m_CurrentIcon = item.m_AlwaysActive ? item.m_ActivationIcon : item.m_DeActivationIcon;
		}
		item.m_Count++;
		item.m_Changed = true;

		if (itemName == "Inv_Blade")
		{
			// Each blade pickup replaces the launcher with a new, activated one.
			m_BladeLauncher = new BladeLauncher();
			m_BladeLauncher.Activate(true);
		}

		// The item is recorded as used and the profile is saved on every pickup, including stacked
		// ones.
		StaticSave.GetCurrentProfile().SetItemUsed(itemName);
		StaticSave.Save();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	private void OnRemoveItemFromInventory(NotificationCenter.Notification notif)
	{
		string itemName = (string)notif.data["itemName"];
		InventoryItem item = System.Array.Find(m_Items, slot => slot.m_Name == itemName);
		if (item == null)
			return;

		item.m_Count--;
		// At zero the slot is named "None" but keeps its place; CommitItemRemoval closes the gap
		// later.
		if (item.m_Count <= 0)
		{
			item.m_Name = "None";
			item.m_Changed = true;
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if ((string)notif.data["itemName"] == "Inv_Blade" && m_BladeLauncher != null && m_BladeLauncher.IsEnable())
			m_BladeLauncher.Fire();
	}
}
