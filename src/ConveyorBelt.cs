using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A conveyor belt: moves the objects put on it along its direction, backwards when reversed, not at all when off.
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
	private ConveyorBeltState m_InitialState;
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
		Vector3 movement = m_Direction * (sign * m_Speed * m_TimeManager.GetDeltaTime());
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
		m_Objects.Add(obj);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		m_InitialState = m_State;
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousState = m_State;
	}

	public void ResetToInitialState()
	{
		m_State = m_InitialState;
		ClearObjects();
	}

	public void ResetToPreviousState()
	{
		m_State = m_PreviousState;
		ClearObjects();
	}

	private void ClearObjects()
	{
		foreach (GameObject obj in m_Objects)
			Destroy(obj);
		m_Objects.Clear();
	}
}
