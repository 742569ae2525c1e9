using UnityEngine;

/// <summary>
/// A segment of a camera zone.
/// </summary>
[AddComponentMenu("Scripts/Camera/CameraSegment")]
public class CameraSegment : MonoBehaviour
{
}
