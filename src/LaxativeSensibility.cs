using UnityEngine;

/// <summary>
/// A character that laxatives send to the toilets (its behaviour is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Characters/LaxativeSensibility")]
public class LaxativeSensibility : MonoBehaviour
{
	public MovingObject m_MovingObject;
	public VisionCone m_VisionCone;
	public NavPath m_NavPath;
	public TimeManager m_TimeManager;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;
}
