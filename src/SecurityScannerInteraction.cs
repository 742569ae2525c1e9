/*
 * A scanner on a conveyor belt plays its screen animation whenever an object enters it, and raises
 * an alarm when that object carries a Lure component. The alarm posts OnConveyorBeltAlarm with the
 * belt's id and plays a sound that OnDeleteLure for that belt, or for id -1, or OnGameOver stops.
 * OnPlayAlarm starts the same alarm without a scan. The scanner registers with DynamicSave, keeps
 * no snapshot, and both resets just hide the light and screen.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/SecurityScannerInteraction")]
public class SecurityScannerInteraction : InteractionBase, IStateObject
{
	public tk2dAnimatedSprite m_AlarmLight;
	public tk2dAnimatedSprite m_ScannerScreen;
	public ConveyorBelt m_ConveyorBelt;
	public DynamicSave m_DynamicSave;
	
	/// <summary>
	/// Object that last entered; OnEnter sets it before Activate reads it, so Activate needs an
	/// entry first.
	/// </summary>
	private GameObject m_Object;
	
	public override void Start()
	{
		m_AlarmLight.gameObject.SetActive(false);
		m_ScannerScreen.gameObject.SetActive(false);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDeleteLure");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayAlarm");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
		
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		}
		
		SaveInitialState();
		
		base.Start();

		enabled = false;
	}
	
	public override void Update()
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_ScannerScreen.gameObject.SetActive(true);
		m_ScannerScreen.Play();
		m_ScannerScreen.animationCompleteDelegate = OnScannerScreenDone;
		
		// The lure test decides whether a scan also raises the alarm.
		if (m_Object.GetComponent<Lure>() != null)
		{
			m_AlarmLight.gameObject.SetActive(true);
			m_AlarmLight.Play();
			
			Hashtable data = new Hashtable();
			data.Add("id", m_ConveyorBelt.m_ID);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnConveyorBeltAlarm", data);
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS1_ALARM, true);
		}
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CONVEYORBELT_SCANNER);
	}
	
	public override void DeActivate(bool playerActivation)
	{
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		return transform.position;
	}
	
	public override void OnEnter(MovingObject obj)
	{
		// No name filter here: any MovingObject is scanned, matching IsInteractiveWithPNJ
		// returning true. m_IsActive, set after Activate, blocks another scan until OnExit.
		if (!m_IsEnabled || m_IsActive)
		{
			return;
		}
			
		m_Object = obj.gameObject;
		
		Activate(true);
		
		m_IsActive = true;
	}
	
	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || !m_IsActive)
		{
			return;
		}
		
		m_IsActive = false;
	}
	
	public override void OnStay(MovingObject obj)
	{
	}
	
	public override bool IsInteractiveWithPNJ()
	{
		return true;
	}
	
	private void OnScannerScreenDone(tk2dAnimatedSprite sprite, int clipId)
	{
		m_ScannerScreen.gameObject.SetActive(false);
	}
	
	private void OnDeleteLure(NotificationCenter.Notification notif)
	{
		int id = (int) notif.data["id"];
		
		// Id -1 stops the alarm on every scanner, e.g. belt id 2 reacts to 2 or -1 only.
		if (id == m_ConveyorBelt.m_ID || id == -1)
		{
			m_AlarmLight.gameObject.SetActive(false);
			SoundHelper.StopFXSound(this);
		}
	}
	
	private void OnPlayAlarm(NotificationCenter.Notification notif)
	{
		m_AlarmLight.gameObject.SetActive(true);
		m_AlarmLight.Play();
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS1_ALARM, true);
	}
	
	/// <summary>
	/// Stops this scanner's sound but leaves the light as it is.
	/// </summary>
	private void OnGameOver()
	{
		SoundHelper.StopFXSound(this);
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	/// <summary>
	/// Nothing to snapshot; both resets restore the same idle look.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	public void ResetToInitialState()
	{
		m_AlarmLight.gameObject.SetActive(false);
		m_ScannerScreen.gameObject.SetActive(false);
		
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		m_AlarmLight.gameObject.SetActive(false);
		m_ScannerScreen.gameObject.SetActive(false);
		
		m_IsActive = false;
		
		OnEnableInteractions();
	}
}
