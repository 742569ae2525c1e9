/*
 * Conveyor belt. Each Update moves the objects added to it by direction × speed × delta time,
 * negated when reversed. A MovingObject receives the movement as a value to use, while any other
 * object is shifted directly. The initial state is taken at the first save, not at Start. Both
 * resets restore the state and destroy every carried object, telling DynamicSave and the observers
 * of "OnMovingObjectRemoved".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A conveyor belt: moves the objects put on it along its direction, backwards when reversed, not at all when off.
/// <para> Its initial state is the one it has at the level's first save, once its switch has set it. </para>
/// </summary>
[AddComponentMenu("Scripts/Level Structure/ConveyorBelt")]
public class ConveyorBelt : MonoBehaviour, IStateObject
{
	public enum ConveyorBeltState { Normal, Off, Reversed }

	public int m_ID;
	public Vector3 m_Direction = new Vector3(1.0f, 0.0f, 0.0f);
	public float m_Speed = 50.0f;
	public DynamicSave m_DynamicSave;
	public TimeManager m_TimeManager;

	private ConveyorBeltState m_State = ConveyorBeltState.Normal;
	/// <summary>
	/// Null until the first SaveState, which sets it once. Later saves only update m_PreviousState.
	/// </summary>
	private ConveyorBeltState? m_InitialState;
	private ConveyorBeltState m_PreviousState;
	private List<GameObject> m_Objects = new List<GameObject>();

	void Start()
	{
		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		if (m_TimeManager == null)
			m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
		SaveInitialState();
	}

	void Update()
	{
		if (m_State == ConveyorBeltState.Off)
			return;

		float sign = m_State == ConveyorBeltState.Reversed ? -1.0f : 1.0f;
		// Example: speed 50 and a delta time of 0.02 move 1 unit along m_Direction, or -1 unit
		// when reversed.
		Vector3 movement = m_Direction * (sign * m_Speed * m_TimeManager.GetDeltaTime());
		// Destroyed objects compare equal to null in Unity, so they are dropped before their
		// components are read.
		m_Objects.RemoveAll(obj => obj == null);
		foreach (GameObject obj in m_Objects)
		{
			MovingObject movingObject = obj.GetComponent<MovingObject>();
			if (movingObject != null)
				movingObject.SetConveyorBeltMovement(movement);
			else
				obj.transform.position += movement;
		}
	}

	public ConveyorBeltState GetState()
	{
		return m_State;
	}

	public void SetState(ConveyorBeltState state)
	{
		m_State = state;
	}

	public void AddObject(GameObject obj)
	{
		// An added object is snapped to the belt's own position before it starts to move.
		obj.transform.position = transform.position;
		m_Objects.Add(obj);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_InitialState == null)
			m_InitialState = m_State;
		m_PreviousState = m_State;
	}

	public void ResetToInitialState()
	{
		// Restores the state from the first save. DynamicSave takes that save on its first Update,
		// so it exists once the level has run a frame.
		m_State = m_InitialState.Value;
		ClearObjects();
	}

	public void ResetToPreviousState()
	{
		m_State = m_PreviousState;
		ClearObjects();
	}

	private void ClearObjects()
	{
		m_Objects.RemoveAll(obj => obj == null);
		foreach (GameObject obj in m_Objects)
		{
			MovingObject movingObject = obj.GetComponent<MovingObject>();
			m_DynamicSave.RemoveStateObject(movingObject);
			Hashtable data = new Hashtable();
			data.Add("object", movingObject);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnMovingObjectRemoved", data);
			Destroy(obj);
		}
		m_Objects.Clear();
	}
}
