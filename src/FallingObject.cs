using UnityEngine;

/// <summary>
/// An object that falls off the end of its conveyor belt (its fall is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Interaction/FallingObject")]
public class FallingObject : MonoBehaviour
{
	public int m_ConveyorBeltID;
	public DynamicSave m_DynamicSave;
}
