using UnityEngine;

/// <summary>
/// A zone of a floor that the player triggers (its effects are outside this code).
/// </summary>
[AddComponentMenu("Scripts/Triggers/Trigger")]
public class Trigger : MonoBehaviour
{
	public Floor m_Floor;
	public MovingObject m_Player;
}
