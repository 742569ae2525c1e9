using UnityEngine;

/// <summary>
/// The sight of a character: the player seen in range and in the angle of its facing, not through
/// occluders and not hidden, makes it suspicious; seen too long, it is game over; lost before, the suspicion ends.
/// <para> A character knocked out or killed sees nothing. </para>
/// </summary>
[AddComponentMenu("Scripts/Characters/VisionCone")]
public class VisionCone : MonoBehaviour
{
	public MovingObject m_MovingObject;
	public SecurityAgent m_SecurityAgent;
	public MovingObject m_Player;
	public Transform m_GroundLayer;
	public GameManager m_GameManager;
	public TimeManager m_TimeManager;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;

	private bool m_IsSuspicious = false;
	private bool m_IsGameOver = false;
	private float m_SeenTimer = 0.0f;

	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");
	}

	void Update()
	{
		if (m_IsGameOver || m_Player == null)
			return;

		if (SeesPlayer())
		{
			if (!m_IsSuspicious)
			{
				m_IsSuspicious = true;
				m_SeenTimer = 0.0f;
				m_MovingObject.SetSuspicious();
			}
			Vector3 direction = m_Player.transform.position - transform.position;
			float angle = Vector3.Angle(direction, Vector3.down);
			if (direction.x > 0)
				angle = 360.0f - angle;
			m_MovingObject.Orient(angle);

			m_SeenTimer += m_TimeManager.GetDeltaTime();
			if (m_SeenTimer >= GameParameters.Params.m_VCGameOverTime)
			{
				m_IsGameOver = true;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnGameOver");
			}
		}
		else if (m_IsSuspicious)
		{
			m_IsSuspicious = false;
			m_MovingObject.EndSuspicious();
		}
	}

	public bool IsSuspicious()
	{
		return m_IsSuspicious;
	}

	public bool IsGameOver()
	{
		return m_IsGameOver;
	}

	private bool SeesPlayer()
	{
		if (m_Player.m_CurrentFloor != m_MovingObject.m_CurrentFloor || m_Player.GetHiddenMode() != MovingObject.HiddenMode.None)
			return false;
		KnockOut knockOut = GetComponent<KnockOut>();
		CyborgScientist scientist = GetComponent<CyborgScientist>();
		if ((knockOut != null && knockOut.IsDizzy()) || (scientist != null && scientist.IsKilled()))
			return false;

		Vector3 position = transform.position;
		Vector3 playerPosition = m_Player.transform.position;
		Vector3 direction = playerPosition - position;
		direction.z = 0;
		if (direction.magnitude > GameParameters.Params.m_VCRange)
			return false;

		// Facing: 0 degree looks down, 90 left, 180 up, 270 right
		float facing = m_MovingObject.GetAngle();
		float radians = facing * Mathf.PI / 180.0f;
		Vector3 look = new Vector3(-Mathf.Sin(radians), -Mathf.Cos(radians), 0);
		if (direction.magnitude > 0.001f && Vector3.Angle(look, direction) > GameParameters.Params.m_VCAngle / 2)
			return false;

		return !m_MovingObject.GetGrid().CheckOcclusion(position, playerPosition);
	}

	private void OnGamePreReset()
	{
		m_IsSuspicious = false;
		m_IsGameOver = false;
		m_SeenTimer = 0.0f;
	}
}
