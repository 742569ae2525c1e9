using UnityEngine;

/// <summary>
/// The group of a floor's animated sprites.
/// </summary>
[AddComponentMenu("Scripts/Level Structure/AnimatedSprites")]
public class AnimatedSprites : MonoBehaviour
{
}
