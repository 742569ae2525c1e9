using UnityEngine;

/// <summary>
/// Creates the icons of the interactions from their views in Resources/Icons.
/// </summary>
[AddComponentMenu("Scripts/Interaction/IconLoader")]
public class IconLoader : MonoBehaviour
{
	public GameObject InstantiateIcon(string iconName)
	{
		GameObject icon = (GameObject)Instantiate(Resources.Load("Icons/" + iconName));
		icon.name = iconName;
		return icon;
	}
}
