/*
 * Shows an obtained object: SetObject activates the child of Cont_object whose name matches, hides
 * the rest, and writes that object's description from the TextManager into every text mesh. Show
 * also starts a jingle. The screen asks to be closed by posting OnHideScreen with its own screen
 * ID. That happens on any animation event, on the continue item, or on Space or Return.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/ObjectObtentionGUI")]
public class ObjectObtentionGUI : GUIScreen
{
	private string 	m_ObjectName;
	private tk2dTextMesh[] m_TextMeshes;

	public override void Awake()
	{		
		// Cached once here so SetObject can write the description into each mesh without searching
		// again.
		m_TextMeshes	= gameObject.GetComponentsInChildren<tk2dTextMesh>();
		// Falls back to a scene lookup before base.Awake runs, so SetObject has a TextManager to
		// ask.
		if(m_TextManager == null)
		{
			m_TextManager 	= (TextManager)FindObjectOfType(typeof(TextManager));
		}
		base.Awake();
	}
	
	public override void Show()
	{
		base.Show();
		SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_GUI_OBJECT_OBTENTION);
	}
	
	public override void OnAnimationEvent(string eventName)
	{
		Hashtable args = new Hashtable();
		args.Add ("screenID", GUIManager.GUIType.ObjectObtentionGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
	}
	
	public override void OnInteractiveItem(string item)
	{
		switch (item)
		{
		case "Cont_Obtention_Obj":
			Hashtable args = new Hashtable();
			args.Add ("screenID", GUIManager.GUIType.ObjectObtentionGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
			SoundHelper.StopJingle(this);
			break;
		}
	}

	public override bool OnInputKey()
	{
		if (!m_IsActive)
		{
			return false;
		}

		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			OnInteractiveItem("Cont_Obtention_Obj");
			SoundHelper.StopJingle(this);
			return true;
		}
		return false;
	}

	public void SetObject(string objectName)
	{
		m_ObjectName = objectName;
		// Names are compared exactly. Every child with the matching name is shown, and if none
		// matches, all children end up hidden.
		Transform objectCont = transform.Find("Cont_object");
		for (int i = 0; i < objectCont.childCount; ++i)
		{
			if (objectCont.GetChild(i).name == m_ObjectName)
			{
				objectCont.GetChild(i).gameObject.SetActive(true);
			}
			else
			{
				objectCont.GetChild(i).gameObject.SetActive(false);								
			}
		}
		
		string objectDescText	= m_TextManager.GetObjectObtentionDesc(objectName);
		foreach(tk2dTextMesh textMesh in m_TextMeshes)
		{
			textMesh.text	= objectDescText;
			textMesh.Commit();
		}
	}
}
