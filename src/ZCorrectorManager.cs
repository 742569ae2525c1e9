using UnityEngine;

/// <summary>
/// Places a moving object in depth among the items of its floor: just in front of the items at its height.
/// </summary>
[AddComponentMenu("Scripts/Game/ZCorrectorManager")]
public class ZCorrectorManager : MonoBehaviour
{
	public float m_Correction = 0.0005f;

	public void ComputeZCorrection(MovingObject movingObject)
	{
		float height = movingObject.m_Item != null ? movingObject.m_Item.GetHeight() : 0.0f;
		Vector3 position = movingObject.transform.position;
		position.z = (position.y - height) / 1000.0f - m_Correction;
		movingObject.transform.position = position;
	}
}
