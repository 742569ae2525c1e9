using UnityEngine;

/// <summary>
/// A maintenance agent (its behaviour is outside this code).
/// </summary>
[AddComponentMenu("Scripts/Characters/MaintenanceAgent")]
public class MaintenanceAgent : MonoBehaviour
{
}
