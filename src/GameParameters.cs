/// <summary>
/// The game's tuning values.
/// </summary>
public class GameParameters
{
	private static GameParameters s_Params = new GameParameters();

	public static GameParameters Params
	{
		get { return s_Params; }
	}

	// MovingObject: speeds (world units a second), box walk coefficient, projectile hit times (seconds)
	public float m_MOPNJSpeed = 100.0f;
	public float m_MOGarySpeed = 160.0f;
	public float m_MOBoxSpeedCoef = 0.5f;
	public float m_MOProjectileHitTime = 1.0f;
	public float m_MOProjectileCheckTime = 2.0f;
	// MovingObject: the thresholds of the 8 directions, in degrees from facing down
	public float[] m_MOAngles = { 22.5f, 67.5f, 112.5f, 157.5f, 202.5f, 247.5f, 292.5f, 337.5f };

	// Cyborg scientists: speed and blade radius
	public float m_CSCyborgSpeed = 60.0f;
	public float m_CSBladeRadius = 96.0f;

	// Vision cones: range, full angle, time seen before the game over
	public float m_VCRange = 160.0f;
	public float m_VCAngle = 90.0f;
	public float m_VCGameOverTime = 1.0f;

	// Knock out: time dizzy after a book hit
	public float m_KODizzyTime = 3.0f;

	// Camera: scroll speed
	public float m_CameraSpeed = 400.0f;
}
