using UnityEngine;

/// <summary>
/// The camera zones of a floor.
/// </summary>
[AddComponentMenu("Scripts/Camera/CameraZoneGroup")]
public class CameraZoneGroup : MonoBehaviour
{
	public CameraZone[] m_Zones;
	public DynamicSave m_DynamicSave;
}
