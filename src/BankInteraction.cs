using UnityEngine;

/// <summary>
/// A bank to open (its interaction is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Interaction/BankInteraction")]
public class BankInteraction : InteractionBase
{
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;
	public GameManager m_GameManager;
}
