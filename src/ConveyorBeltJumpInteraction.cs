using UnityEngine;

/// <summary>
/// A jump onto a conveyor belt (its interaction is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Interaction/ConveyorBeltJumpInteraction")]
public class ConveyorBeltJumpInteraction : InteractionBase
{
	public DynamicSave m_DynamicSave;
	public IconLoader m_IconLoader;
}
