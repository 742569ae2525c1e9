using UnityEngine;

/// <summary>
/// A zone of the camera, made of segments (the camera zones are outside this code).
/// </summary>
[AddComponentMenu("Scripts/Camera/CameraZone")]
public class CameraZone : MonoBehaviour
{
	public CameraSegment[] m_Segments;
}
