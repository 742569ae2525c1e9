using UnityEngine;

/// <summary>
/// The base of the level's triggers (their effects are outside this code).
/// </summary>
[AddComponentMenu("Scripts/Triggers/TriggerBase")]
public class TriggerBase : MonoBehaviour
{
	public DynamicSave m_DynamicSave;
}
