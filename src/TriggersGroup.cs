using UnityEngine;

/// <summary>
/// Marker for the Triggers child created by Floor.Create. It holds no data.
/// </summary>
[AddComponentMenu("Scripts/Level Structure/TriggersGroup")]
public class TriggersGroup : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
