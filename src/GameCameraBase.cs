/*
 * Camera input listener. The teleport key moves the camera over m_Player, keeping the camera's z,
 * and returns false. Otherwise the up, down, left and right keys add up to a scroll direction,
 * scaled by the camera speed and the time manager's delta time, and the method returns true. It
 * registers with the scheduler only when m_InputScheduler was assigned before Start, since nothing
 * looks it up.
 */
using UnityEngine;

/// <summary>
/// The game camera: the camera keys scroll it, the teleport key brings it back over the player.
/// </summary>
[AddComponentMenu("Scripts/Camera/GameCameraBase")]
public class GameCameraBase : MonoBehaviour, IInputListener
{
	public DynamicSave m_DynamicSave;
	public GameObject m_Player;
	public InputScheduler m_InputScheduler;
	public TimeManager m_TimeManager;
	public CameraZoneGroup m_ZoneGroup;

	void Start()
	{
		if (m_InputScheduler != null)
			Register();
	}

	#region IInputListener methods
	public int GetPriority()
	{
		return (int)InputScheduler.InputPriority.CameraPriority;
	}

	public void Register()
	{
		m_InputScheduler.RegisterListener(this);
	}

	public bool ProcessInput()
	{
		Transform cameraTransform = Camera.main.transform;
		if (InputWrapper.Wrapper.GetCameraTeleportButton() && m_Player != null)
		{
			Vector3 position = m_Player.transform.position;
			cameraTransform.position = new Vector3(position.x, position.y, cameraTransform.position.z);
			return false;
		}

		Vector3 scroll = Vector3.zero;
		if (InputWrapper.Wrapper.GetCameraUpButton())
			scroll.y += 1;
		if (InputWrapper.Wrapper.GetCameraDownButton())
			scroll.y -= 1;
		if (InputWrapper.Wrapper.GetCameraLeftButton())
			scroll.x -= 1;
		if (InputWrapper.Wrapper.GetCameraRightButton())
			scroll.x += 1;
		// Opposite keys cancel out, and diagonals are not normalised. With speed 200 and a delta
		// of 0.02, up plus right moves the camera (4, 4, 0).
		cameraTransform.position += scroll * GameParameters.Params.m_CameraSpeed * m_TimeManager.GetDeltaTime();
		return true;
	}
	#endregion
}
