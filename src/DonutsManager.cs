/*
 * Tracks the donuts placed in a level and rebuilds them from notifications and save-state calls.
 * Start subscribes four notification handlers and registers the manager with DynamicSave as a
 * state object. OnAddDonut first destroys every tracked donut whose m_PNJ is unset, then spawns
 * the requested kind through CreateDonut under m_UpperItemBatcher. OnRemoveDonut and OnEatDonut
 * drop one donut, unregister its PickableObjectInteraction and destroy it. SaveState snapshots the
 * list, and ResetToPreviousState recreates each snapshot entry from its prefab name and stored
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Game/DonutsManager")]
public class DonutsManager : MonoBehaviour, IStateObject
{
	public GameObject m_DonutPrefab;
	public GameObject m_RadioactiveDonutPrefab;
	public GameObject m_LaxativeDonutPrefab;
	public GameObject m_UpperItemBatcher;

	public DynamicSave m_DynamicSave;

	/// <summary>
	/// Record for one placed donut. m_PrefabName and m_Position are what ResetToPreviousState needs
	/// to respawn it, and m_DonutTransform points at the live instance.
	/// </summary>
	public class Donut
	{
		public Transform m_DonutTransform;
		/// <summary>
		/// Not set in this class. OnAddDonut treats a donut whose m_PNJ is null as unclaimed and
		/// destroys it.
		/// </summary>
		public GameObject m_PNJ;
		public Vector3 m_Position;
		public string m_PrefabName;
	}

	class State
	{
		public List<Donut> m_DonutList;
	}

	State m_PreviousState;
	List<Donut> m_DonutList = new List<Donut>();
	
	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddDonut");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRemoveDonut");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnEatDonut");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");

		// Falls back to the first DynamicSave in the scene, because SaveInitialState below needs
		// one to register with.
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		SaveInitialState();
	}

	void Update()
	{
	}

	public List<Donut> GetDonutList ()
	{
		return m_DonutList;
	}

	void
	OnAddDonut(NotificationCenter.Notification notif)
	{
		Vector3 position = (Vector3)notif.data["position"];
		string prefabName = (string)notif.data["donutType"];

		// Destroy all donut without PNJ
		List<Donut> donutToDelete = new List<Donut>();
		// Unclaimed donuts are gathered first and removed in a second loop, because removing from
		// m_DonutList inside its own foreach would invalidate the enumerator.
		foreach (Donut donut in m_DonutList)
		{
			if (donut.m_PNJ == null)
			{
				donutToDelete.Add(donut);
			}
		}

		foreach (Donut donut in donutToDelete)
		{
			m_DonutList.Remove(donut);
			Destroy(donut.m_DonutTransform.gameObject);
		}

		// Create donut
		Donut newDonut = CreateDonut(prefabName, position);
		// CreateDonut returns null for an unknown donutType or a missing batcher, and then nothing
		// is tracked.
		if (newDonut != null)
			m_DonutList.Add(newDonut);
	}

	void
	OnRemoveDonut(NotificationCenter.Notification notif)
	{
		Transform obj = (Transform)notif.data["donutTransform"];

		// The removal inside this foreach is followed at once by break, so the enumerator never
		// advances over the changed list.
		foreach (Donut donut in m_DonutList)
		{
			if (donut.m_DonutTransform == obj)
			{
				PickableObjectInteraction objectInteraction = donut.m_DonutTransform.GetComponent<PickableObjectInteraction>();
				m_DynamicSave.RemoveStateObject(objectInteraction);

				Destroy(donut.m_DonutTransform.gameObject);
				m_DonutList.Remove(donut);
				break;
			}
		}
	}

	void
	OnEatDonut(NotificationCenter.Notification notif)
	{
		Donut donut = (Donut)notif.data["donut"];
		if (m_DonutList.Contains(donut))
		{
			m_DonutList.Remove(donut);
		}

		// The instance is unregistered and destroyed even when the donut was no longer in
		// m_DonutList.
		PickableObjectInteraction objectInteraction = donut.m_DonutTransform.GetComponent<PickableObjectInteraction>();
		m_DynamicSave.RemoveStateObject(objectInteraction);

		Destroy(donut.m_DonutTransform.gameObject);
	}

	Donut
	CreateDonut(string prefabName, Vector3 pos)
	{
		Donut newDonut = null;
		GameObject prefab = null;
		// Only the three inventory keys map to a prefab. Any other name leaves prefab null, and
		// CreateDonut returns null.
		switch (prefabName)
		{
			case "Inv_Donut":
				prefab = m_DonutPrefab;
				break;
			case "Inv_RadioactiveDonut":
				prefab = m_RadioactiveDonutPrefab;
				break;
			case "Inv_LaxativeDonut":
				prefab = m_LaxativeDonutPrefab;
				break;
		}

		if (prefab != null && m_UpperItemBatcher != null)
		{
			GameObject donutGO = (GameObject)Instantiate(prefab);
			donutGO.transform.parent = m_UpperItemBatcher.transform;
			donutGO.transform.position = pos;
			donutGO.name = prefabName;

			InteractiveObject interactionObject = donutGO.GetComponent<InteractiveObject>();
			// The Floor is read from the batcher's parent, so m_UpperItemBatcher must sit directly
			// under an object that carries a Floor.
			interactionObject.m_Floor = m_UpperItemBatcher.transform.parent.GetComponent<Floor>();
			interactionObject.ProcessInteractionInfos();

			newDonut = new Donut();
			newDonut.m_DonutTransform = donutGO.transform;
			newDonut.m_Position = newDonut.m_DonutTransform.position;
			newDonut.m_PrefabName = prefabName;
		}
		
		return newDonut;
	}

	void
	OnGamePreReset()
	{
		foreach (Donut donut in m_DonutList)
		{
			PickableObjectInteraction objectInteraction = donut.m_DonutTransform.GetComponent<PickableObjectInteraction>();
			m_DynamicSave.RemoveStateObject(objectInteraction);

			Destroy(donut.m_DonutTransform.gameObject);
		}
	}

	public void
	SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void
	SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
			m_PreviousState = new State();

		// A new list is built on each call, so later adds and removes on m_DonutList leave the
		// snapshot intact. The Donut records themselves are shared, not copied.
		m_PreviousState.m_DonutList = new List<Donut>();
		foreach (Donut donut in m_DonutList)
		{
			m_PreviousState.m_DonutList.Add(donut);
		}
	}
	
	public void
	ResetToInitialState()
	{
		m_DonutList.Clear();
	}
	
	public void
	ResetToPreviousState()
	{
		// This only drops references and destroys nothing. OnGamePreReset is the step that
		// destroys the instances.
		m_DonutList.Clear();

		foreach (Donut donut in m_PreviousState.m_DonutList)
		{
			Donut newDonut = CreateDonut(donut.m_PrefabName, donut.m_Position);
			if (newDonut != null)
				m_DonutList.Add(newDonut);
		}
	}
}
