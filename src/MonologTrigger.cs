using System.Collections;
using UnityEngine;

/// <summary>
/// An object whose action icon starts a dialog.
/// </summary>
[AddComponentMenu("Scripts/Interaction/MonologTrigger")]
public class MonologTrigger : MonoBehaviour
{
	public int m_DialogID;
	public IconLoader m_IconLoader;

	public void DisplayDialog()
	{
		Hashtable data = new Hashtable();
		data.Add("dialogID", m_DialogID);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", data);
	}
}
