/*
 * Singleton component, created on demand by Wrapper when none exists, that merges touch, mouse and
 * keyboard input. Each frame Update follows the first touch: it resets movement when the touch
 * begins, stores a frame-scaled delta while it moves, and on release flags a click if the
 * accumulated movement stayed small. The getters combine this touch state with mouse buttons and
 * with keys remapped through StaticSave, with the arrow keys as fixed alternates for camera
 * movement.
 */
using UnityEngine;

public class InputWrapper : MonoBehaviour {
	
	static InputWrapper			s_InputWrapper;
	
	/// <summary>
	/// Compared with a sum of squared per-frame displacements, not a distance: ten frames moving 3
	/// units each add 90, still a click under 150.
	/// </summary>
	public float				m_MinDisplacement = 150;
	public float				m_Speed = 1.0f;
	public float				m_Sensibility = 0.8f;
	
	Vector2						m_Displacement;
	float						m_TotalDisplacement;
	float						m_ScreenCoef;
	/// <summary>
	/// Valid only for the frame Update set it, since each Update clears it first.
	/// </summary>
	bool						m_MouseClic;

	/// <summary>All possible keys used by the InputWrapper </summary>
	public enum KeyType
	{
		KEY_CAMERA_UP, 
		KEY_CAMERA_DOWN, 
		KEY_CAMERA_LEFT, 
		KEY_CAMERA_RIGHT, 
		KEY_INVENTORY_1,
		KEY_INVENTORY_2,
		KEY_INVENTORY_3,
		KEY_TELEPORT,
		KEY_ACTION,
		/// <summary>
		/// Its value, 9, equals the number of entries before it.
		/// </summary>
		KEY_COUNT
	}
	
	/// <summary>Access to the unique instance of the InputWrapper </summary>
	public static InputWrapper Wrapper
	{
		get 
		{
			// Unity's bool check also treats a destroyed component as missing, so a new Input
			// object is made then.
			if(!s_InputWrapper)
			{
				GameObject tmp = new GameObject("Input");
				s_InputWrapper = tmp.AddComponent<InputWrapper>();
			}
			return(s_InputWrapper);
		}
	}
	
	public void Awake()
	{
		// Update reads only touch 0.
		Input.multiTouchEnabled = false;
	}
	
	public void Start()
	{
		GameCameraBase cam = (GameCameraBase)FindObjectOfType(typeof(GameCameraBase));
		if(cam != null)
		{
			tk2dCamera tk2dcam = cam.GetComponent<tk2dCamera>();
			
			m_ScreenCoef = 1.0f;
			
		}
	}
	
	public void Update () 
	{
		m_MouseClic = false;
		
		if(Input.touchCount == 0)
		{
			return;
		}
		
		if(Input.GetTouch(0).phase == TouchPhase.Began)
		{
			m_Displacement = Vector2.zero;
			m_TotalDisplacement = 0.0f;
		}
		else if(Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			if(Input.GetTouch(0).deltaTime > 0)
			{
				// Rescales the touch delta to one frame: a 10-pixel delta over 0.032 s with a
				// 0.016 s frame gives 5. Zero touch deltaTime is skipped to avoid dividing by
				// zero.
				m_Displacement = Input.GetTouch(0).deltaPosition * Time.deltaTime / Input.GetTouch(0).deltaTime;
				m_TotalDisplacement += m_Displacement.sqrMagnitude;
			}
		}
		else if(Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
		{
			m_Displacement = Vector2.zero;
			
			// A touch that barely moved counts as a click rather than a drag.
			if(m_TotalDisplacement <= m_MinDisplacement)
			{
				m_MouseClic = true;
			}
			
			m_TotalDisplacement = 0.0f;
		}

	}
	
	public Vector3 GetMousePosition()
	{
		return Input.mousePosition;
	}
	
	public Vector2 GetMouseDisplacement()
	{
		return m_Displacement;
	}
	
	public bool GetMouseClic()
	{
		// A mouse release counts only while no finger is on the screen.
		return m_MouseClic || (Input.touchCount == 0 && Input.GetMouseButtonUp(0));
	}
	
	public bool GetMouseStopClic()
	{
		return Input.GetMouseButtonDown(1);
	}
	
	public bool GetCameraUpButton()
	{
		// Held state from the remapped key or the fixed arrow key.
		return Input.GetKey(StaticSave.GetKey(KeyType.KEY_CAMERA_UP)) || Input.GetKey(KeyCode.UpArrow);
	}
	
	public bool GetCameraDownButton()
	{
		return Input.GetKey(StaticSave.GetKey(KeyType.KEY_CAMERA_DOWN)) || Input.GetKey(KeyCode.DownArrow);
	}
	
	public bool GetCameraLeftButton()
	{
		return Input.GetKey(StaticSave.GetKey(KeyType.KEY_CAMERA_LEFT)) || Input.GetKey(KeyCode.LeftArrow);
	}
	
	public bool GetCameraRightButton()
	{
		return Input.GetKey(StaticSave.GetKey(KeyType.KEY_CAMERA_RIGHT)) || Input.GetKey(KeyCode.RightArrow);
	}
	
	public bool GetCameraTeleportButton()
	{
		// True only on the frame the key goes down.
		return Input.GetKeyDown(StaticSave.GetKey(KeyType.KEY_TELEPORT));
	}
	
	public bool GetInteractionKeyDown()
	{
		return Input.GetKeyDown(StaticSave.GetKey(KeyType.KEY_ACTION));
	}
	
	public bool GetInventory1KeyDown()
	{
		return Input.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_1));
	}
	
	public bool GetInventory2KeyDown()
	{
		return Input.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_2));
	}
	
	public bool GetInventory3KeyDown()
	{
		return Input.GetKeyDown(StaticSave.GetKey(KeyType.KEY_INVENTORY_3));
	}
}
