using UnityEngine;

/// <summary>
/// The fog of a level (it is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Camera/Fog")]
public class Fog : MonoBehaviour
{
	public DynamicSave m_DynamicSave;
}
