/*
 * Holds references to other components for a security agent, and reports it dizzy only when the
 * same object has a KnockOut that itself reports dizzy.
 */
using UnityEngine;

/// <summary>
/// A security agent: dizzy as its KnockOut is.
/// </summary>
[AddComponentMenu("Scripts/Characters/SecurityAgent")]
public class SecurityAgent : MonoBehaviour
{
	public VisionCone m_VisionCone;
	public MovingObject m_MovingObject;
	public NavPath m_NavPath;
	public DonutsManager m_DonutManager;
	public DynamicSave m_DynamicSave;
	public IconLoader m_IconLoader;
	public TimeManager m_TimeManager;

	public bool IsDizzy()
	{
		KnockOut knockOut = GetComponent<KnockOut>();
		return knockOut != null && knockOut.IsDizzy();
	}
}
