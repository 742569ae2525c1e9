using UnityEngine;

/// <summary>
/// An object placed on a floor: its height above the ground gives its depth, it may be flipped,
/// and its collider and occluder zones are registered in the grid of its floor.
/// </summary>
[AddComponentMenu("Scripts/Level Structure/Item")]
public class Item : MonoBehaviour
{
	public float m_GroundHeight;
	public bool m_HorizontalFlip;
	public bool m_VerticalFlip;
	public RaycastZone m_ColliderZone;
	public RaycastZone m_OccluderZone;

	public Floor m_Floor;
	public Board m_Board;
	public tk2dTileMap m_Tilemap;
	public Grid m_Grid;

	private bool m_ColliderActive = false;
	private bool m_OccludersActive = false;

	void Awake()
	{
		ActivateCollider(true);
		ActivateOccluders(true);
	}

	/// <summary>Sets the height above the ground, and the depth it gives: lower on the screen is nearer</summary>
	public void ChangeHeight(float height)
	{
		m_GroundHeight = height;
		Vector3 position = transform.position;
		position.z = (position.y - height) / 1000.0f;
		transform.position = position;
	}

	public float GetHeight()
	{
		return m_GroundHeight;
	}

	public Vector2 HorizontalFlipPoint(Vector2 point)
	{
		return new Vector2(-point.x, point.y);
	}

	public Vector2 VerticalFlipPoint(Vector2 point)
	{
		return new Vector2(point.x, -point.y);
	}

	public RaycastZone GetColliderZone()
	{
		return m_ColliderZone;
	}

	public RaycastZone GetOccluderZone()
	{
		return m_OccluderZone;
	}

	public void ActivateCollider(bool activate)
	{
		if (m_Grid == null || m_ColliderZone == null || m_ColliderActive == activate)
			return;
		m_ColliderActive = activate;
		if (activate)
			m_Grid.AddColliderZone(m_ColliderZone);
		else
			m_Grid.RemoveColliderZone(m_ColliderZone);
	}

	public void ActivateOccluders(bool activate)
	{
		if (m_Grid == null || m_OccluderZone == null || m_OccludersActive == activate)
			return;
		m_OccludersActive = activate;
		if (activate)
			m_Grid.AddOccluder(m_OccluderZone);
		else
			m_Grid.RemoveOccluder(m_OccluderZone);
	}
}
