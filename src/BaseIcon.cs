/*
 * Icon shown over a parent: Initialize parents it at the given offset, one unit in front (z -1),
 * and hides it until Activate is called.
 */
using UnityEngine;

/// <summary>
/// An icon shown above its parent object.
/// </summary>
[AddComponentMenu("Scripts/Interaction/BaseIcon")]
public class BaseIcon : MonoBehaviour
{
	public void Initialize(GameObject parent, Vector2 offset)
	{
		transform.parent = parent.transform;
		transform.localPosition = new Vector3(offset.x, offset.y, -1.0f);
		gameObject.SetActive(false);
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void DeActivate()
	{
		gameObject.SetActive(false);
	}
}
