/*
 * Splash screen that the GUI manager centres on Awake and that is shown simply by activating its
 * object.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/SplashScreenGUI")]
public class SplashScreenGUI : GUIScreen
{
	public override void Awake()
	{
		base.Awake();
		
		m_GuiManager.AddToMiddleCenter(transform);
	}
	
	public override void Show()
	{
		gameObject.SetActive(true);
	}
	
	public override bool IsDetachable()
	{
		return (true);
	}
}
