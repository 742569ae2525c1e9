using UnityEngine;

/// <summary>
/// The patrol of a character over its nav points, one after the other.
/// </summary>
[AddComponentMenu("Scripts/Characters/NavPath")]
public class NavPath : MonoBehaviour
{
	public Transform[] m_NavPoints = new Transform[0];
	public MovingObject m_MovingObject;
	public TimeManager m_TimeManager;
	public DynamicSave m_DynamicSave;

	private int m_CurrentStep = 0;

	void Update()
	{
		if (m_NavPoints.Length == 0 || m_MovingObject.IsMoving() || m_MovingObject.IsStopped() || !m_MovingObject.CanMove())
			return;

		Grid grid = m_MovingObject.GetGrid();
		Vector3 target = m_NavPoints[m_CurrentStep].position;
		GridPath path = grid.ComputePathFinding(grid.WorldToGrid(transform.position), grid.WorldToGrid(target));
		if (path == null)
		{
			LeaveNavPoint(m_CurrentStep);
			return;
		}
		path.Optimize(grid);
		m_MovingObject.Move(path);
	}

	public int GetCurrentStep()
	{
		return m_CurrentStep;
	}

	/// <summary>Gives up that nav point for the next one</summary>
	public void LeaveNavPoint(int step)
	{
		if (m_NavPoints.Length > 0)
			m_CurrentStep = (step + 1) % m_NavPoints.Length;
	}

	/// <summary>Sent by MovingObject on arrival</summary>
	private void ObjectArrived()
	{
		LeaveNavPoint(m_CurrentStep);
	}
}
