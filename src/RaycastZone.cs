using UnityEngine;

/// <summary>
/// A rectangle of the world (collider or occluder of an item).
/// </summary>
[System.Serializable]
public class RaycastZone
{
	public Vector2 m_Min;
	public Vector2 m_Max;

	public bool Contains(Vector2 point)
	{
		return point.x >= m_Min.x && point.x <= m_Max.x && point.y >= m_Min.y && point.y <= m_Max.y;
	}

	public void Move(Vector3 offset)
	{
		m_Min += (Vector2)offset;
		m_Max += (Vector2)offset;
	}
}
