using UnityEngine;

/// <summary>
/// Marker component that Floor.Create adds to the InteractiveObjectGroup child.
/// </summary>
[AddComponentMenu("Scripts/Level Structure/InteractiveObjectGroup")]
public class InteractiveObjectGroup : MonoBehaviour
{
	public tk2dSpriteCollection m_Collection;
	public bool m_FreePlacement = true;

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{

	}
}
