using UnityEngine;

/// <summary>
/// A lure put on a conveyor belt: the security scanner sounds the alarm for it.
/// </summary>
[AddComponentMenu("Scripts/Interaction/Lure")]
public class Lure : MonoBehaviour
{
}
