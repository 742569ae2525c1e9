using UnityEngine;

/// <summary>
/// Added by Floor.Create to StaticDecor, next to a static sprite batcher.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Level Structure/StaticDecor")]
public class StaticDecor : MonoBehaviour
{
	public tk2dSpriteCollection m_Collection;
	public GameObject[] m_ObjectGrid;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
