/*
 * Moves a character along a GridPath and keeps its directional sprite clip, mirroring and
 * reactions in step with what happens to it. The character is either the player object named
 * "Perso" or a non-player character. Update advances the position each frame toward the path point
 * at m_Step. When the last point is reached, Update either runs the arrival handler picked by a
 * MoveTo method's goal flag or reports plain arrival. Clips are named "Name_angle" with angles
 * folded into 0..180; angles above 180 are shown by negating scale.x. Stop, suspicion, surprise
 * and hit reactions save a clip, angle and scale snapshot that the matching end methods restore.
 * Start resolves missing references, creates the icons and registers the initial state with
 * DynamicSave, so it must run before any reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements IStateObject so DynamicSave can call SaveState, ResetToInitialState and
/// ResetToPreviousState when it rewinds the level.
/// </summary>
[AddComponentMenu("Scripts/Characters/MovingObject")]
public class MovingObject : MonoBehaviour, IStateObject
{
	#region Public Members
	/// <summary>
	/// If this is left unset, Start looks for a Floor two levels up the hierarchy, then three
	/// levels up.
	/// </summary>
	public Floor m_CurrentFloor;
	/// <summary>
	/// Cached in Awake. Most methods dereference it without a null check, so a character without a
	/// tk2dAnimatedSprite only works through the paths that test for it.
	/// </summary>
	private tk2dAnimatedSprite m_Animation;
	/// <summary>
	/// Its m_GroundHeight is stored in every State snapshot, and ChangeHeight is reapplied after
	/// every frame in which the object moves.
	/// </summary>
	public Item m_Item;
	public TimeManager m_TimeManager;
	public Grid m_Grid;
	public VisionCone m_VisionCone;
	public DynamicSave m_DynamicSave;
	public IconLoader m_IconLoader;
	public ZCorrectorManager m_ZCorrectorManager;
	/// <summary>
	/// Optional. Its active state follows the current clip: SetAnimation hides it while a
	/// "Drinking" clip plays and shows it again for any other clip.
	/// </summary>
	public GameObject m_CoffeCup;
	/// <summary>
	/// Optional. Its screen is switched on while the current clip name contains "Typing" and off
	/// for other clips.
	/// </summary>
	public ComputerPNJInteraction m_Computer;
	#endregion

	// Specific classes

	#region State
	private class State
	{
		/// <summary>
		/// Snapshot restored by the reset methods. SaveState fills only position, floor and height,
		/// so scale and clip always come from the initial snapshot.
		/// </summary>
		public Vector3 m_Position;
		public Vector3 m_Scale;
		public Floor m_Floor;
		public int m_ClipId;
		public float m_Height;
	}
	
	/// <summary>
	/// Taken once at the end of Start.
	/// </summary>
	private State m_InitialState;
	/// <summary>
	/// Created lazily on the first SaveState call.
	/// </summary>
	private State m_PreviousState;
	#endregion
	
	// Private members

	#region Moving + Path
	private bool m_Moving = false;
	/// <summary>
	/// Pauses path following without dropping the path or m_Moving, so clearing it resumes the walk
	/// where it left off.
	/// </summary>
	private bool m_Stopped = false;
	/// <summary>
	/// Cleared by DisableMovingAbility and by action animations. EnableMovingAbility sets it again
	/// but does not restore a path.
	/// </summary>
	private bool m_CanMove = true;
	private GridPath m_Path;
	/// <summary>
	/// Starts at 1, so the first target is the path's second point. When it reaches m_Path.Size(),
	/// the walk ends in Update.
	/// </summary>
	private int m_Step = 1;
	/// <summary>
	/// Position before the latest path-following step. It is refreshed only on frames where a path
	/// is being followed.
	/// </summary>
	private Vector3 m_PreviousPosition;

	/// <summary>
	/// Set from outside by SetConveyorBeltMovement. It is added to the position once in the next
	/// Update and then zeroed, whether or not the object is walking.
	/// </summary>
	private Vector3 m_ConveyorBeltMovement = Vector3.zero;
	#endregion
	
	#region Hiding + Crawling
	/// <summary>
	/// Tells other code where the player is hiding. Box hiding is set to None while walking in the
	/// box and set back to Box when standing still.
	/// </summary>
	public enum HiddenMode
	{
		None,
		Newspaper,
		Cupboard,
		Box,
		LoadingZone,
	}
	
	/// <summary>
	/// While true, standing and moving clips use the Crawl/Stand-03 families with their folded
	/// angle instead of resetting to angle 0.
	/// </summary>
	private bool m_IsCrawling = false;
	private bool m_IsHiddenInBox = false;
	private HiddenMode m_HiddenMode = HiddenMode.None;
	#endregion
	
	#region Goals
	/// <summary>
	/// Set by the MoveTo methods after Move starts the path. On arrival Update checks them in this
	/// order, acts on the first one that is set and clears it: donut, toilet, box, unload zone,
	/// electrical panel.
	/// </summary>
	private bool m_GoingToDonut = false;
	private bool m_GoingToToilet = false;
	private bool m_GoingToBox = false;
	private bool m_GoingToUnloadZone = false;
	private bool m_GoingToElectricalPanel = false;
	#endregion
	
	#region Surprised
	/// <summary>
	/// Set by SetSurprised. While true, EndSuspicious keeps the character stopped and shows the
	/// question icon again instead of resuming.
	/// </summary>
	private bool m_IsSurprised = false;
	private BaseIcon m_SurprisedIcon;
	#endregion
	
	#region Animation
	/// <summary>
	/// Base clip name without the "_angle" suffix. SetAnimation uses it, with the folded current
	/// angle, to skip replaying the same clip.
	/// </summary>
	private string m_CurrentAnim;

	/// <summary>
	/// Facing in 45 degree steps from 0 to 315. Values above 180 are drawn with the clip for 360
	/// minus the angle and a negative scale.x.
	/// </summary>
	private float m_CurrentAngle = 0.0f;

	/// <summary>
	/// Snapshot of clip, scale and angle taken by Stop, SetSuspicious, SetSurprised and the hit
	/// methods. The matching end methods restore it.
	/// </summary>
	private string m_AnimBeforeStop;
	private Vector3 m_ScaleBeforeStop;
	private float m_AngleBeforeStop = 0.0f;
	#endregion

	#region Cutscene
	/// <summary>
	/// While set, arriving without a goal posts OnCutsceneEvent carrying m_CutsceneEvent instead of
	/// sending ObjectArrived.
	/// </summary>
	private bool m_Cutscene = false;
	private Vector3 m_CutsceneTarget;
	private string m_CutsceneEvent;
	#endregion
	
	#region Projectile
	/// <summary>
	/// Projectile reaction phases run one after the other in Update. A timer value of -1 means that
	/// phase is inactive. The hit timer runs first; when it ends, the character turns toward
	/// m_ProjectileAngle and the verification timer starts.
	/// </summary>
	private float m_ProjectileAngle;
	private float m_ProjectileHitTimer = -1f;
	private float m_VerificationTimer = -1f;
	#endregion

	#region DonutOnFloor
	/// <summary>
	/// Donut item name remembered between PutDonutDown and the end of its animation, where it is
	/// sent with OnAddDonut.
	/// </summary>
	private string m_DonutType;
	#endregion

	private BaseIcon m_CoffeeIcon;
	/// <summary>
	/// Read only by OnEndShootAnimation, which leaves movement disabled while this is true. Both
	/// resets clear it.
	/// </summary>
	private bool m_OnConveyorBelt = false;

	// Core Unity Methods

	#region Core Unity Methods
	void Awake()
	{
		// Cached here so the sprite is available when Start and other components call into this
		// object.
		m_Animation = GetComponent<tk2dAnimatedSprite>();
	}
	
	void Start()
	{
		if (m_CurrentFloor == null)
			m_CurrentFloor = transform.parent.parent.GetComponent<Floor>();
		if (m_CurrentFloor == null)
			m_CurrentFloor = transform.parent.parent.parent.GetComponent<Floor>();
		if (m_Grid == null)
			m_Grid = m_CurrentFloor.GetComponentInChildren(typeof(Grid)) as Grid;
		if (m_TimeManager == null)
			m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
		if (m_ZCorrectorManager == null)
			m_ZCorrectorManager = (ZCorrectorManager)FindObjectOfType(typeof(ZCorrectorManager));

		// Only the object named "Perso" registers as the grid's player.
		if (name == "Perso")
			m_Grid.AddPlayer(this);
		if (m_Item == null)
			m_Item = GetComponent<Item>();
		if (m_Item != null)
			m_Item.ChangeHeight(m_Item.GetHeight());

		if (m_Animation != null)
		{
			// Recovers the base name and angle from the clip set in the editor. For example,
			// "Walk_045" gives "Walk" and 45, and with scale.x of -1 the angle becomes 360 - 45 =
			// 315.
			string anim = m_Animation.anim.clips[m_Animation.clipId].name;
			string[] splitAnim = anim.Split('_');
			m_CurrentAnim = splitAnim[0];
			m_CurrentAngle = int.Parse(splitAnim[1]);
			if (transform.localScale.x == -1)
				m_CurrentAngle = 360 - m_CurrentAngle;
		}

		if (m_VisionCone == null)
			m_VisionCone = GetComponent<VisionCone>();
		// The player listens for dialog, inventory, game over, interaction and cutscene
		// notifications. Other objects whose name does not contain "Cursor" listen for the
		// computer, coffee and darkness notifications.
		if (name == "Perso")
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogActivated");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnInteractionTriggered");
			NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
		}
		else
		{
			if (!name.Contains("Cursor"))
			{
				NotificationCenter.DefaultCenter.AddObserver(this, "OnBrokenComputerUsed");
				NotificationCenter.DefaultCenter.AddObserver(this, "OnGoToCoffeeMachine");
				NotificationCenter.DefaultCenter.AddObserver(this, "OnArriveAtCoffeeMachine");
				NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDarkness");
				NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateDarkness");
			}
		}

		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		
		if (m_IconLoader == null)
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		// Both icons are created for every instance and attached 100 units above the object.
		// Activate and DeActivate later show and hide them.
		m_SurprisedIcon = m_IconLoader.InstantiateIcon("Pop_Question").GetComponent<BaseIcon>();
		m_SurprisedIcon.Initialize(this.gameObject, new Vector2(0, 100));

		m_CoffeeIcon = m_IconLoader.InstantiateIcon("Pop_Coffee").GetComponent<BaseIcon>();
		m_CoffeeIcon.Initialize(this.gameObject, new Vector2(0, 100));
		
		// Called last so the snapshot captures the floor, clip and item height resolved above.
		SaveInitialState();
	}
	
	void Update()
	{
		// All four conditions must hold. Stop, DisableMovingAbility and the methods that clear
		// m_Path each halt walking in a different way.
		if (m_Moving && !m_Stopped && m_CanMove && m_Path != null)
		{
			m_PreviousPosition = transform.position;

			Vector2 nextNode = m_Path.GetNextPoint(m_Step);

			Vector2 moveVector = nextNode - new Vector2(transform.position.x, transform.position.y);
			
			Vector2 movement = new Vector2(0, 0);
			
			float d = moveVector.magnitude;

			// The default speed is the non-player speed. The player's name selects the player
			// speed, and a CyborgScientist component overrides both because it is checked last.
			float speed = GameParameters.Params.m_MOPNJSpeed;
			if(name == "Perso")
			{
				speed = GameParameters.Params.m_MOGarySpeed;
			}
			if(GetComponent<CyborgScientist>() != null)
			{
				speed = GameParameters.Params.m_CSCyborgSpeed;
			}

			float boxCoef = 1.0f;

			if(m_IsHiddenInBox)
			{
				boxCoef = GameParameters.Params.m_MOBoxSpeedCoef;
			}


			// Distance allowed this frame. For example, with a speed of 100, a box coefficient of
			// 1 and a smoothed delta of 0.02, dist is 2.
			float dist = speed * boxCoef * m_TimeManager.GetSmoothDeltaTime();
			// If the node is farther than dist, move dist toward it. Otherwise land exactly on it
			// and target the next point; with dist 2 and d 1.5, the move is 1.5 and m_Step goes
			// up.
			if(d > dist) 
			{
				movement = moveVector.normalized * dist;
			}
			else 
			{
				// Skips normalizing a zero vector when the object already sits on the node.
				if(d != 0.0f)
				{
					movement = moveVector.normalized * d;
				}
				m_Step++;
			}
				
			transform.position += new Vector3(movement.x, movement.y, 0) + m_ConveyorBeltMovement;
			m_ConveyorBeltMovement = Vector3.zero;

			// Reached the last path point: pick the idle clip, then run the goal or arrival
			// handling.
			if(m_Step >= m_Path.Size())
			{
				m_Moving = false;
				if(name == "Perso")
				{
					if(!m_IsCrawling)
					{
						if(!m_IsHiddenInBox)
						{
							SetAnimation("Stand-01_000");
						}
						else
						{
							SetAnimation("Stand-04_000");
							m_HiddenMode = HiddenMode.Box;
						}
						transform.localScale = Vector3.one;
						m_CurrentAngle = 0.0f;
					}
					else
					{
						// A crawling player keeps its facing. For example, an angle of 270 folds
						// to "Stand-03_090".
						float angle = m_CurrentAngle;
						if (angle > 180.0f)
							angle = 360.0f - angle;
						SetAnimation("Stand-03_" + angle.ToString("000"));
					}
				}
				else if (name == "Boss2_End")
				{
					SetAnimation("Stand_180");
					transform.localScale = Vector3.one;
					m_CurrentAngle = 180.0f;
				}
				else
				{
					SetAnimation("Stand_000");
					
					transform.localScale = Vector3.one;
					m_CurrentAngle = 0.0f;
				}
				
				// Only when no goal flag is set is the arrival reported, either as a cutscene
				// event or as the ObjectArrived message to sibling components.
				if (!m_GoingToDonut && !m_GoingToToilet && !m_GoingToBox && !m_GoingToUnloadZone && !m_GoingToElectricalPanel)
				{
					if (m_Cutscene)
					{
						m_Cutscene = false;
						
						Hashtable data = new Hashtable();
						data.Add("event", m_CutsceneEvent);
						NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", data);
					}
					else
					{
						SendMessage("ObjectArrived", SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					if (m_GoingToDonut)
					{
						m_GoingToDonut = false;
						
						// Stays stopped until OnFinishEatDonut clears m_Stopped when the eating
						// clip completes.
						m_Stopped = true;
						
						SendMessage("StartEatDonut", SendMessageOptions.DontRequireReceiver);
						m_Animation.animationCompleteDelegate = OnFinishEatDonut;

					}
					else if (m_GoingToToilet)
					{
						m_GoingToToilet = false;

						SendMessage("ArrivedInToilet", SendMessageOptions.DontRequireReceiver);
						SetAnimation("Sit-000-looking_000");
					}
					else if (m_GoingToBox)
					{
						m_GoingToBox = false;
						
						m_Stopped = true;
						
						// We start the animation
						SetAnimation("Load_000");

						// Because the CollisionMask seems to be false, we cannot get it to enable/disable it and we have to do it manually !!! 
						GameObject playerGo = GameObject.Find("Perso");
						// Hides the player's renderer while the load clip plays. Interactions and
						// inventory are disabled here, and OnFinishLoadBox posts OnBoxLoaded.
						playerGo.renderer.enabled = false;
					
						// Disable interaction
						NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
						Hashtable data = new Hashtable();
						NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
					
						m_Animation.animationCompleteDelegate = OnFinishLoadBox;
						SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LOAD_BOX);
					}
					else if (m_GoingToUnloadZone)
					{
						m_GoingToUnloadZone = false;

						// Stays stopped here. OnFinishUnLoadBox only clears the delegate and posts
						// OnBoxUnLoaded.
						m_Stopped = true;

						// Start the drop anim
						SetAnimation("Drop_000");

						// Play a sound
						m_Animation.animationCompleteDelegate = OnFinishUnLoadBox;
						SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_UNLOAD_BOX);
					}
					else if (m_GoingToElectricalPanel)
					{
						m_GoingToElectricalPanel = false;
						
						// Prevent the character from moving again
						SendMessage("ArrivedAtPanel", SendMessageOptions.DontRequireReceiver);
						
						SetAnimation("Action_180");
						m_CurrentAngle = 180.0f;
					}
				}

				if(name == "Perso")
				{
					m_Grid.PlayerArrived();
				}
			}

			if (m_Item != null)
				m_Item.ChangeHeight(m_Item.GetHeight());
		
			// Picks a facing clip for the current segment and recomputes the depth correction each
			// walking frame.
			UpdateAngle();
			ComputeZCorrection();
		}
		else if (m_ConveyorBeltMovement != Vector3.zero)
		{
			transform.position += m_ConveyorBeltMovement;
			m_ConveyorBeltMovement = Vector3.zero;
			
			if (m_Item != null)
				m_Item.ChangeHeight(m_Item.GetHeight());
			
			ComputeZCorrection();
		}
		
		// Runs even while not walking. The hit phase ends after m_MOProjectileHitTime and the
		// check phase after m_MOProjectileCheckTime, both counted with GetDeltaTime.
		if (m_ProjectileHitTimer >= 0.0f)
		{
			m_ProjectileHitTimer += m_TimeManager.GetDeltaTime();
			
			if (m_ProjectileHitTimer > GameParameters.Params.m_MOProjectileHitTime)
			{
				// End of the interest for the hit
				m_ProjectileHitTimer = -1.0f;
				Orient(m_ProjectileAngle);
				
				// Start the regular surprised
				m_VerificationTimer = 0.0f;
			}
		}
		else if (m_VerificationTimer >= 0.0f)
		{
			m_VerificationTimer += m_TimeManager.GetDeltaTime();
			
			if (m_VerificationTimer > GameParameters.Params.m_MOProjectileCheckTime)
			{
				m_VerificationTimer = -1f;
				// Resumes walking and restores the snapshot taken by HitByProjectile.
				m_Stopped = false;
				
				SetAnimation(m_AnimBeforeStop);
				m_CurrentAngle = m_AngleBeforeStop;
				transform.localScale = m_ScaleBeforeStop;
				
				m_SurprisedIcon.DeActivate();
			}
		}

		// Reports the player's position to the grid every frame, moving or not.
		if(name == "Perso")
			m_Grid.MovePlayerPosition(this.gameObject);
	}
	#endregion
	
	#region Core Moving
	/// <summary>
	/// Replaces any current path and restarts from step 1. The goal flags are not touched, so a
	/// MoveTo method sets its own flag after this call.
	/// </summary>
	public void Move(GridPath path)
	{
		// Remembered so that replacing a path during a walk does not replay the start-of-movement
		// sound.
		bool wasAlreadyMoving = m_Moving;

		m_Moving = true;
		m_Path = path;
		m_Step = 1;

		if(name == "Perso")
		{ 
			if(m_IsCrawling)
			{
				float angle = m_CurrentAngle;
				if (angle > 180.0f)
					angle = 360.0f - angle;
				SetAnimation("Crawl_" + angle.ToString("000"));

				if(!wasAlreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_PIPE);
				}
			}
			else if (m_IsHiddenInBox)
			{
				SetAnimation("Walk-Carton_000");
				m_CurrentAngle = 0.0f;
				// Walking in a box clears the hidden mode. Update and Stop set it back to Box when
				// the walk ends or stops.
				m_HiddenMode = HiddenMode.None;

				if(!wasAlreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING_BOX);
				}
			}
			else 
			{
				SetAnimation("Run_000");
				m_CurrentAngle = 0.0f;
				
				if(!wasAlreadyMoving)
				{
					SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_START_MOVING);
				}
			}
		}
		else 
		{
			// A character without a BoxCarrier walks. With a BoxCarrier, a carried load uses
			// Push_180 facing 180 and an empty one uses Push-Empty_000.
			BoxCarrier tmp = GetComponent<BoxCarrier>();
			if (tmp == null)
			{
				SetAnimation("Walk_000");
				m_CurrentAngle = 0.0f;
			}
			else if(tmp.IsCarryingSomething())
			{
				SetAnimation("Push_180");
				m_CurrentAngle = 180.0f;
			}
			else
			{
				SetAnimation("Push-Empty_000");
				m_CurrentAngle = 0.0f;
			}
		}

		// Chooses the facing clip for the first segment right away instead of waiting for the next
		// frame.
		UpdateAngle();
	}

	/// <summary>
	/// Drops the path as well, so EnableMovingAbility alone does not resume walking; a new Move is
	/// needed.
	/// </summary>
	public void DisableMovingAbility()
	{
		m_Moving = false;
		m_Path = null;
		m_CanMove = false;
	}
	
	public void EnableMovingAbility()
	{
		m_CanMove = true;
	}
	
	/// <summary>
	/// Difference over the most recent path-following step, with z dropped by the conversion to
	/// Vector2.
	/// </summary>
	public Vector2 GetDirection()
	{
		return transform.position - m_PreviousPosition;
	}
	
	public bool IsMoving()
	{
		return m_Moving;
	}
	
	public bool IsStopped()
	{
		return m_Stopped;
	}
	
	public bool CanMove()
	{
		return m_CanMove;
	}
	
	public bool IsSurprised()
	{
		return m_IsSurprised;
	}
	
	public Grid GetGrid()
	{
		return m_Grid;
	}
	
	public float GetAngle()
	{
		return m_CurrentAngle;
	}
	
	public bool IsCrawling()
	{
		return m_IsCrawling;
	}
	
	public bool IsHiddenInBox()
	{
		return m_IsHiddenInBox;
	}

	/// <summary>
	/// Overwrites rather than adds. Only the last value set before the next Update is applied.
	/// </summary>
	public void SetConveyorBeltMovement(Vector3 movement)
	{
		m_ConveyorBeltMovement = movement;
	}
	#endregion
	
	#region Orientation + Suspiscion Management
	/// <summary>
	/// Pauses without clearing m_Moving or the path, so setting m_Stopped back to false continues
	/// the walk. The snapshot is saved before the clip changes.
	/// </summary>
	public void Stop()
	{
		m_Stopped = true;

		m_AngleBeforeStop = m_CurrentAngle;
		m_AnimBeforeStop = m_Animation.CurrentClip.name;
		m_ScaleBeforeStop = transform.localScale;
		
		// A crawling character keeps its crawl clip. A walking character switches to a standing or
		// box idle clip.
		if(m_Moving && !m_IsCrawling)
		{
			if(!m_IsHiddenInBox)
			{
				SetAnimation("Stand-01_000");
			}
			else
			{
				SetAnimation("Stand-04_000");
				m_HiddenMode = HiddenMode.Box;
			}
			transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Unlike Stop, this ends the walk for good and posts OnPlayerStopped. It does nothing if the
	/// object is not moving.
	/// </summary>
	public void StopMoving()
	{
		if (m_Moving)
		{
			if(!m_IsCrawling)
			{
				if(!m_IsHiddenInBox)
				{
					SetAnimation("Stand-01_000");
				}
				else
				{
					SetAnimation("Stand-04_000");
					m_HiddenMode = HiddenMode.Box;
				}
				transform.localScale = Vector3.one;
			}
			m_Moving = false;
			m_Path = null;
			m_CurrentAngle = 0.0f;

			NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		}
	}

	public void SetStopped(bool stopped)
	{
		m_Stopped = stopped;
	}

	/// <summary>
	/// Puts the character into a suspicious stance: it stops, shows a standing or seated "looking"
	/// clip at its folded angle, shows the coffee cup, switches the computer screen off and sends
	/// OnStartSupicious.
	/// </summary>
	public void SetSuspicious()
	{
		// Gary is arriving !!!!
		m_Stopped = true;
		
		// If he was running to a box, do not restart to running afterwards
		m_GoingToBox = false;

		// Disable the surprised effect
		if (m_IsSurprised)
		{
			m_SurprisedIcon.DeActivate();
		}

		// If we receive the suspicious while we were surprised, do not update the animations, only disable the surprised
		if (m_ProjectileHitTimer == -1 && m_VerificationTimer == -1 && !m_IsSurprised)
		{
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		else
		{
			m_SurprisedIcon.DeActivate();
			
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
		}
		
		// Clips exist only for 0..180. For example, 270 becomes 90.
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
			angle = 360.0f - angle;

		if (m_Moving)
		{
			BoxCarrier tmp = GetComponent<BoxCarrier>();
			if(tmp == null)
			{
				SetAnimation("Stand_" + angle.ToString("000"));
			}
			else if (tmp.IsCarryingSomething())
			{
				SetAnimation("Stand_" + angle.ToString("000"));
			}
			else
			{
				SetAnimation("Stand-Empty_" + angle.ToString("000"));
			}
		}
		else if (IsSeated())
		{
			SetAnimation("Sit-" + angle.ToString("000") + "-looking_" + angle.ToString("000"));
		}

		if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy)
		{
			ActivateCoffeCup(true);
		}

		if (m_Computer != null)
		{
			m_Computer.ActivateScreen(false);
		}

		SendMessage("OnStartSupicious", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Restores the snapshot taken before the suspicion. A surprised character stays stopped and
	/// shows the question icon again until the surprise is cleared elsewhere.
	/// </summary>
	public void EndSuspicious()
	{
		// Gary is confident again !!!
		if (!m_IsSurprised)
		{
			m_Stopped = false;
		}
		else
		{
			// Trigger the pip pip pip
			m_SurprisedIcon.Activate();
		}

		SetAnimation(m_AnimBeforeStop);
		m_CurrentAngle = m_AngleBeforeStop;
		transform.localScale = m_ScaleBeforeStop;

		// SetAnimation may skip its own screen update when the clip is unchanged, so the screen is
		// turned on here for a restored Typing clip.
		if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
		{
			m_Computer.ActivateScreen(true);
		}


		SendMessage("OnEndSuspicious", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Freezes the character and cancels any projectile or surprise reaction in progress. It takes
	/// no snapshot.
	/// </summary>
	public void SetFocusOnDonut()
	{
		m_Stopped = true;
		
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
			angle = 360.0f - angle;
		
		if (m_Moving)
		{
			SetAnimation("Stand_" + angle.ToString("000"));
		}
		else if (IsSeated())
		{
			SetAnimation("Sit-" + angle.ToString("000") + "-looking_" + angle.ToString("000"));
		}

		if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy)
		{
			ActivateCoffeCup(true);
		}

		if (m_SurprisedIcon.gameObject.activeInHierarchy)
		{
			m_IsSurprised = false;
			
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
			
			m_SurprisedIcon.DeActivate();
		}
	}

	/// <summary>
	/// Freezes the character and, if it was walking, shows the empty-handed standing clip at its
	/// folded angle.
	/// </summary>
	public void SetFocusOnBox()
	{
		m_Stopped = true;
		
		float angle = m_CurrentAngle;
		if (angle > 180.0f)
			angle = 360.0f - angle;
		
		if (m_Moving)
		{
			SetAnimation("Stand-Empty_" + angle.ToString("000"));
		}
	}


	/// <summary>
	/// Turns the character toward a world angle. The angle becomes a 45 degree sector (animAngle)
	/// and a folded clip angle (toInt). A suspicious or game-over seated character keeps its seat
	/// clip and only changes where it looks.
	/// </summary>
	public void Orient(float angle)
	{
		int animAngle = TranslateAngle(angle);

		int toInt = GetAnimAngle(animAngle);
	
		Vector3 scale = transform.localScale;
		string anim;

		// Check the orientation
		if (m_VisionCone != null)
		{
			if (m_VisionCone.IsSuspicious() || m_VisionCone.IsGameOver())
			{
				if (IsSeated())
				{
					// Rotating from the seating position
					int angleAdd = animAngle;
					// Base angle from the snapshot. Seated clips are named
					// "Sit-<base>-looking_<look>".
					int angleBase = (int)m_AngleBeforeStop;
					
					// Handles wrap-around. For example, with animAngle 315 and base 45: 315 - 45 =
					// 270 exceeds 180, so angleAdd becomes -45. Then -45 - 45 = -90 is below -45,
					// so toInt drops by 45 and animAngle becomes (315 + 45) % 360 = 0.
					if (angleAdd - angleBase > 180)
					{
						angleAdd -= 360;
						
						if (angleAdd - angleBase < -45)
						{
							toInt -= 45;
							
							animAngle = (animAngle + 45) % 360;
						}
					}
					else if (angleBase - angleAdd > 180)
					{
						angleBase -= 360;
						if (angleBase - angleAdd < -45)
						{
							toInt -= 45;
							
							animAngle = (animAngle - 45) % 360;
						}
					}
					
					// Mirrors for angles above 180. Angles 0 and 180 also mirror when the seat
					// itself faced beyond 180.
					if (animAngle > 180 || (animAngle == 0 && m_AngleBeforeStop > 180.0f) || (animAngle == 180 && m_AngleBeforeStop > 180.0f)) // flip X now
					{
						scale.x = -Mathf.Abs(scale.x);

					}
					else
					{
						scale.x = Mathf.Abs(scale.x); 

					}

					// Get the base angle for the seated position
					anim = "" + "Sit-" + GetAnimAngle(m_AngleBeforeStop).ToString("000") + "-looking_" + toInt.ToString("000");
				}
				else
				{
					if (animAngle > 180) // flip X now
					{
						scale.x = -Mathf.Abs(scale.x);
					}
					else
					{
						scale.x = Mathf.Abs(scale.x);
					}
				
					anim = "Stand_" + toInt.ToString("000");
				}
			}
			else
			{
				if (animAngle > 180) // flip X now
				{
					scale.x = -Mathf.Abs(scale.x);
				}
				else
				{
					scale.x = Mathf.Abs(scale.x);
				}

				anim = m_CurrentAnim + "_" + toInt.ToString("000");
			}
		}
		else
		{
			if (animAngle > 180) // flip X now
			{
				scale.x = -Mathf.Abs(scale.x);
			}
			else
			{
				scale.x = Mathf.Abs(scale.x);
			}
			
			anim = m_CurrentAnim + "_" + toInt.ToString("000");
		}
		
		// Applies nothing unless the sector changed and the clip exists, so a missing clip also
		// leaves the scale as it was.
		if (animAngle != m_CurrentAngle && m_Animation.GetClipIdByName(anim) != -1)
		{
			transform.localScale = scale;
			SetAnimation(anim);
			m_CurrentAngle = animAngle;
			
		}
	}
	#endregion

	/// <summary>
	/// Clearing the path stops Update's walking even though m_Moving is left unchanged. The next
	/// Move uses the Crawl family with this angle.
	/// </summary>
	public void Crawl(int startAngle)
	{
		m_IsCrawling = true;
		
		SetAnimation("Crawl_" + startAngle.ToString("000"));
		m_CurrentAngle = startAngle;
		m_Path = null;
	}

	/// <summary>
	/// Always resets to the plain standing clip facing 0 with unit scale.
	/// </summary>
	public void EndCrawl()
	{
		m_IsCrawling = false;

		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;
		m_CurrentAngle = 0.0f;

		m_Path = null;
	}

	/// <summary>
	/// Reacts to a projectile: the character stops, leaves its navigation point, shows the pop
	/// animation and question icon, and starts the hit timer. Update later turns it toward the
	/// given angle, then restores it.
	/// </summary>
	public void HitByProjectile(float angle)
	{
		m_Stopped = true;

		// A second hit during a running reaction keeps the first snapshot instead of saving the
		// surprised pose.
		if (m_ProjectileHitTimer == -1.0f && m_VerificationTimer == -1.0f)
		{
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		
		NavPath navigation = GetComponent<NavPath>();
		if (navigation != null)
		{
			navigation.LeaveNavPoint(navigation.GetCurrentStep());
		}

		float baseAngle = m_CurrentAngle;
		if (baseAngle > 180.0f)
			baseAngle = 360.0f - baseAngle;

		SetAnimation("Stand_" + baseAngle.ToString("000"));

		m_ProjectileAngle = angle;
		// Uses the legacy Animation component. The flipped pop clip matches a mirrored sprite.
		if (animation)
		{
			if (transform.localScale.x >= 0)
	    		animation.Play("Character_Pop");
			else
				animation.Play("Character_PopFlip");
		}
		else
		{
			Debug.LogWarning("No Pop animation on this PNJ : " + name);
		}

		m_ProjectileHitTimer = 0.0f;

		m_SurprisedIcon.Activate();

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
	}

	/// <summary>
	/// Knocks the character out. Any projectile reaction is cancelled, the snapshot is refreshed
	/// unless the vision cone is suspicious, and the Hit clip chains to OnAnimHitFinished.
	/// </summary>
	public void HitByBook()
	{
		m_Stopped = true;

		// If we were under effect of a Projectile, delete the pip
		if (m_ProjectileHitTimer >= 0.0f)
		{
			m_ProjectileHitTimer = -1.0f;
			
			m_SurprisedIcon.DeActivate();
		}
		
		// If we were playing the surprised, set back to the previous animation and hide the icon
		if (m_VerificationTimer > 0.0f)
		{
			m_VerificationTimer = -1.0f;
			
			SetAnimation(m_AnimBeforeStop);
			m_CurrentAngle = m_AngleBeforeStop;
			transform.localScale = m_ScaleBeforeStop;
			
			m_SurprisedIcon.DeActivate();
		}

		// If we are not suspicious, update the animations
		if (!m_VisionCone.IsSuspicious())
		{
			m_AngleBeforeStop = m_CurrentAngle;
			m_AnimBeforeStop = m_Animation.CurrentClip.name;
			m_ScaleBeforeStop = transform.localScale;
		}
		
		NavPath navigation = GetComponent<NavPath>();
		if (navigation != null)
		{
			navigation.LeaveNavPoint(navigation.GetCurrentStep());
		}
		
		SetAnimation("Hit_000");
		m_Animation.animationCompleteDelegate = OnAnimHitFinished;
	}

	/// <summary>
	/// Completion handler of the Hit clip. RequireReceiver makes Unity log an error if no sibling
	/// handles OnPNJKO. The delegate is cleared so later clips do not call back here.
	/// </summary>
	private void OnAnimHitFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Hit-Stand_000");
		SendMessage("OnPNJKO", SendMessageOptions.RequireReceiver);
		
		m_Animation.animationCompleteDelegate = null;

	}

	/// <summary>
	/// Restores the snapshot from HitByBook and resumes walking if a path is still set.
	/// </summary>
	public void RecoverFromHitByBook()
	{
		m_Stopped = false;
		
		m_CurrentAngle = m_AngleBeforeStop;
		SetAnimation(m_AnimBeforeStop);
		transform.localScale = m_ScaleBeforeStop;
	}
	
	/// <summary>
	/// Movement stays disabled until EndHitTrolley. The completion handler only returns to standing
	/// and posts OnHitTrolleyFinished.
	/// </summary>
	public void HitTrolley()
	{
		DisableMovingAbility();

		SetAnimation("Push_000");
		m_Animation.animationCompleteDelegate = OnAnimHitTrolleyFinished;
	}
	
	public void EndHitTrolley()
	{
		EnableMovingAbility();
	}

	private void OnAnimHitTrolleyFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		// Reset organigram decision
		SetAnimation("Stand-01_000");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHitTrolleyFinished");
		m_Animation.animationCompleteDelegate = null;
	}

	/// <summary>
	/// Plays a one-shot action clip toward the given angle. Movement, interactions and inventory
	/// are disabled until OnEndGenericAction. Items listed in itemsToSave travel with
	/// OnDisableInventory.
	/// </summary>
	public void PlayGenericAction(float angle, List<string> itemsToSave = null)
	{
		int animAngle = GetAnimAngle(angle);
		
		SetAnimation("Action_" + animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndGenericAction;
		
		Vector3 scale = transform.localScale;
		// Mirrors only when the original angle exceeds 180 and the folded clip angle is neither 0
		// nor 180.
		if (animAngle != 0 && animAngle != 180 && angle > 180.0f)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		if (itemsToSave != null)
		{	
			data.Add("itemsToSave", itemsToSave);
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	private void OnEndGenericAction(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;
		
		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGenericAction");
	}

	/// <summary>
	/// Same flow as PlayGenericAction with a Shoot clip, plus OnPlayerStopped. OnEndShootAnimation
	/// re-enables movement only when the character is not on a conveyor belt.
	/// </summary>
	public void PlayShootAnimation(float angle, List<string> itemsToSave = null)
	{
		int animAngle = GetAnimAngle(angle);

		SetAnimation("Shoot_" + animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndShootAnimation;
		
		Vector3 scale = transform.localScale;
		if (animAngle != 0 && animAngle != 180 && angle > 180.0f)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		if (itemsToSave != null)
		{	
			data.Add("itemsToSave", itemsToSave);
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	private void OnEndShootAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;

		if (!m_OnConveyorBelt)
		{
			EnableMovingAbility();
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEndGenericAction");
	}
	
	/// <summary>
	/// Same flow with a Hit clip and no items kept usable. OnEndHitAnimation restores standing,
	/// movement, interactions and inventory.
	/// </summary>
	public void PlayHitAnimation(int angle)
	{
		int animAngle = GetAnimAngle(angle);
		
		SetAnimation("Hit_" + animAngle.ToString("000"));
		m_Animation.animationCompleteDelegate = OnEndHitAnimation;
		
		Vector3 scale = transform.localScale;
		if (animAngle != 0 && animAngle != 180 && angle > 180)
		{
			scale.x = -1;
		}
		else
		{
			scale.x = 1;
		}
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
	}
	
	private void OnEndHitAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}

	/// <summary>
	/// Always faces 0 with unit scale, and routes its completion to OnEndHitAnimation.
	/// </summary>
	public void PlayBladeAnimation()
	{
		SetAnimation("Attack_000");
		m_Animation.animationCompleteDelegate = OnEndHitAnimation;
		
		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;
		
		DisableMovingAbility();
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LASER_BLADE);
	}
	
	private void OnEndBladeAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		EnableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}

	/// <summary>
	/// Plays the explosion, leaves the navigation point, disables movement and cancels any
	/// surprise. The completion handler hides the renderer, which the resets show again.
	/// </summary>
	public void PlayExplodeAnimation()
	{
		SetAnimation("Explose_000");
		m_Animation.animationCompleteDelegate = OnEndExplodeAnimation;

		Vector3 scale = transform.localScale;
		scale.x = 1;
		transform.localScale = scale;
		
		NavPath navigation = GetComponent<NavPath>();
		if (navigation != null)
		{
			navigation.LeaveNavPoint(navigation.GetCurrentStep());
		}

		DisableMovingAbility();

		if (m_SurprisedIcon.gameObject.activeInHierarchy)
		{
			m_IsSurprised = false;
			
			m_ProjectileHitTimer = -1.0f;
			m_VerificationTimer = -1.0f;
			
			m_SurprisedIcon.DeActivate();
		}
	}

	private void OnEndExplodeAnimation(tk2dAnimatedSprite sprite, int clipId)
	{
		// Disappear from here
		renderer.enabled = false;
	}

	#region Others
	/// <summary>
	/// Expects "Name_angle" with an integer after the first underscore; "Sit-045-looking_045"
	/// splits into "Sit-045-looking" and 45. It does nothing when the base name and the folded
	/// current angle already match, for example when "Stand_090" is requested while at Stand angle
	/// 270. It does not update m_CurrentAngle, so callers set it.
	/// </summary>
	public void SetAnimation(string fullAnimName)
	{
		string[] splitAnim = fullAnimName.Split('_');
		string animation = splitAnim[0];
		int angle = int.Parse(splitAnim[1]);
		
		float baseAngle = m_CurrentAngle;
		if (baseAngle > 180.0f)
			baseAngle = 360.0f - baseAngle;
		if (animation != m_CurrentAnim || angle != baseAngle)
		{
			// Recorded even when the clip is missing, so later calls compare against the requested
			// name.
			m_CurrentAnim = animation;
			
			int clip = m_Animation.GetClipIdByName(fullAnimName);
			if (clip != -1)
				m_Animation.Play(clip, 0.0f);
			else
			{
				Debug.LogWarning("Anim : " + fullAnimName + " does not exist !!!");
			}

			if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
			{
				m_Computer.ActivateScreen(true);
			}
			else if (m_Computer != null)
			{
				m_Computer.ActivateScreen(false);
			}

			// A Drinking clip hides a visible cup; any other clip shows a hidden cup again.
			if (m_CoffeCup != null && m_CoffeCup.activeInHierarchy && m_CurrentAnim.Contains("Drinking"))
			{
				ActivateCoffeCup(false);
			}
			else if (m_CoffeCup != null && !m_CoffeCup.activeInHierarchy)
			{
				ActivateCoffeCup(true);
			}
		}
	}

	/// <summary>
	/// Clears the player slot on the old grid, switches to the new floor's Grid and registers again
	/// only when this is the player.
	/// </summary>
	public void ChangeFloor(Floor newFloor)
	{
		m_Grid.AddPlayer(null);
		
		m_CurrentFloor = newFloor;
		m_Grid = m_CurrentFloor.GetComponentInChildren(typeof(Grid)) as Grid;
		
		if(name == "Perso")
			m_Grid.AddPlayer(this);
	}

	public void Hide(HiddenMode mode)
	{
		// Gary hided himself somewhere
		m_HiddenMode = mode;
	}
	
	public HiddenMode GetHiddenMode()
	{
		return m_HiddenMode;
	}
	
	public void SetHiddenMode(HiddenMode mode)
	{
		m_HiddenMode = mode;
	}

	/// <summary>
	/// Unlike SetSuspicious, always overwrites the snapshot. A seated clip takes its seat angle
	/// from the clip name, for example "Sit-045-looking_090" or "Typing_045" gives 45, and it looks
	/// straight along it.
	/// </summary>
	public void SetSurprised()
	{
		m_Stopped = true;
		
		m_AnimBeforeStop = m_Animation.CurrentClip.name;
		m_AngleBeforeStop = m_CurrentAngle;
		m_ScaleBeforeStop = transform.localScale;

		float angle = m_CurrentAngle;
		if (angle > 180.0f)
			angle = 360.0f - angle;
		
		if (m_CurrentAnim.Contains("looking"))
		{
			string[] splitSit = m_Animation.CurrentClip.name.Split('-');
			angle = int.Parse(splitSit[1]);
			SetAnimation("Sit-" + angle.ToString("000") + "-looking_" + angle.ToString("000"));
		}
		else if(m_CurrentAnim.Contains("Typing"))
		{
			string[] splitTyping = m_Animation.CurrentClip.name.Split('_');
			angle = int.Parse(splitTyping[1]);
			SetAnimation("Sit-" + angle.ToString("000") + "-looking_" + angle.ToString("000"));
		}
		else
		{
			SetAnimation("Stand_" + angle.ToString("000"));
		}

		m_IsSurprised = true;

		m_SurprisedIcon.Activate();

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
	}
	
	#region Push
	/// <summary>
	/// Mirrors when pushing from the left. Movement stays disabled; OnPushFinished posts
	/// OnPushFinished and returns to Stand-01 with unit scale.
	/// </summary>
	public void Push(bool leftSide)
	{
		DisableMovingAbility();

		SetAnimation("Push_000");
		
		m_Animation.animationCompleteDelegate = OnPushFinished;

		m_CurrentAngle = 0.0f;

		Vector3 scale = transform.localScale;
		if (leftSide)
			scale.x = -1.0f;
		else
			scale.x = 1.0f;
		transform.localScale = scale;
	}
	
	private void OnPushFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPushFinished");
		SetAnimation("Stand-01_000");

		transform.localScale = Vector3.one;
	}
	#endregion
	
	#region dummy
	public void ComputeZCorrection()
	{
		m_ZCorrectorManager.ComputeZCorrection(this);
	}

	
	/// <summary>
	/// Works out the facing of the current segment. Vector2.Angle against straight down gives
	/// 0..180, and rightward directions become 360 minus that. For example, moving right gives 90,
	/// then 270. The clip is played directly, without SetAnimation's cup and screen handling.
	/// </summary>
	private void UpdateAngle()
	{
		int angleInt = 0;
		
		if (m_Moving)
		{
			Vector2 previousNode;

			// At step 1, the segment starts from the current position rather than from a path
			// point.
			if (m_Step == 1)
				previousNode = transform.position;
			else
				previousNode = m_Path.GetNextPoint(m_Step - 1);
			
			Vector2 direction = m_Path.GetNextPoint(m_Step) - previousNode;
			
			float angle = Vector2.Angle(-Vector2.up, direction.normalized);
			
			if (direction.x > 0.0f)
			{
				angle = 360 - angle;
			}
			
			angleInt = TranslateAngle(angle);
			
			// Play Anim if new Angle
			if (angleInt != m_CurrentAngle)
			{
				int realAngle = angleInt;
				if (realAngle > 180)
					realAngle = 360 - realAngle;
	
				int clipId = m_Animation.GetClipIdByName(m_CurrentAnim + "_" + realAngle.ToString("000"));
				m_Animation.Play(clipId, 0.0f);
				m_CurrentAngle = angleInt;
				
				Vector3 scale = transform.localScale;
				if (direction.x	 > 0.0f) // flip X now
				{
					scale.x = -Mathf.Abs(scale.x);
				}
				else
				{
					scale.x = Mathf.Abs(scale.x);
				}
				transform.localScale = scale;
			}
		}
	}
	
	/// <summary>
	/// Counts the entries of m_MOAngles, read in order up to the first one greater than the angle,
	/// and turns the count into a 45 degree sector. If the angle reaches every entry, the count
	/// equals the length and the modulo wraps it to sector 0.
	/// </summary>
	private int TranslateAngle(float realAngle)
	{
		int pnjAngle = 0;
			for (int i = 0; i < GameParameters.Params.m_MOAngles.Length; ++i)
		{
			if (GameParameters.Params.m_MOAngles[i] > realAngle)
				break;
			++pnjAngle;
		}
		
		pnjAngle = (pnjAngle % GameParameters.Params.m_MOAngles.Length) * 45;

		return pnjAngle;
	}
	
	/// <summary>
	/// Folds a sector to the clip range. For example, a 270 sector gives 90.
	/// </summary>
	private int GetAnimAngle(float angle)
	{
		int animAngle = TranslateAngle(angle);
		
		if (animAngle <= 180)
			return animAngle;
		
		return 360 - animAngle;
	}

	/// <summary>
	/// Any clip family containing "Drinking", "Typing" or "Sit" counts as seated; Orient and the
	/// suspicion and focus methods use this to keep seat clips.
	/// </summary>
	public bool IsSeated()
	{
		return m_CurrentAnim.Contains("Drinking") || m_CurrentAnim.Contains("Typing") || m_CurrentAnim.Contains("Typing-02") || m_CurrentAnim.Contains("Sit");
	}

	/// <summary>
	/// Showing the cup marks it not in use, and hiding it marks it in use. Hiding an infected cup
	/// clears the infection and hooks the frame-event delegate that posts OnInfectedByLaxative.
	/// </summary>
	private void ActivateCoffeCup(bool activation)
	{
		m_CoffeCup.SetActive(activation);
		
		CoffeeCupInteraction coffeCupInteraction = m_CoffeCup.GetComponent<CoffeeCupInteraction>();
		if (coffeCupInteraction != null)
		{
			coffeCupInteraction.SetInUse(!activation);
			
			// To put only once, we use the event AnimationFrameChange
			if (!activation && coffeCupInteraction.IsInfected())
			{
				coffeCupInteraction.SetInfected(false);
				m_Animation.animationEventDelegate = OnDrinkInCoffeeCup;
			}
		}
	}
	#endregion	

	/// <summary>
	/// Registered only for the player. The player stands facing 0 with the clip for its current
	/// mode; the path is kept but Update stops walking.
	/// </summary>
	private void OnDialogActivated(NotificationCenter.Notification notif)
	{
		if(m_IsCrawling)
		{
			SetAnimation("Stand-03_000");
		}
		else if(m_IsHiddenInBox)
		{
			SetAnimation("Stand-04_000");
			
		}
		else
		{
			SetAnimation("Stand-01_000");
		}
		
		m_CurrentAngle = 0.0f;
		m_Moving = false;
	}
	
	/// <summary>
	/// Handles the player's inventory clicks. The newspaper and the box toggle hiding on and off,
	/// and any donut item is removed from the inventory and placed on the floor.
	/// </summary>
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if(name != "Perso")
		{		
			return;
		}
			
		string itemName = (string)notif.data["itemName"];
		
		Hashtable data = new Hashtable();
		
		switch(itemName)
		{
			case "Inv_Newspaper":
			// Hiding behind the newspaper locks movement, and only the newspaper stays usable.
			// Clicking it again plays Journal-Out, and NewspapereOut restores movement and the
			// interface.
			if(m_HiddenMode == HiddenMode.None)
			{
				Stop ();
				m_CanMove = false;
				
				SetAnimation("Stand-02_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0.0f;
				
				animation.Play("Character_Pop");
				
				m_HiddenMode = HiddenMode.Newspaper;
				
				m_Path = null;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
				List<string> itemsToSave = new List<string>();
				itemsToSave.Add("Inv_Newspaper");
				data.Add("itemsToSave", itemsToSave);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_NEWSPAPER_ON);
			}
			else
			{
				SetAnimation("Journal-Out_000");
				m_Animation.animationCompleteDelegate = NewspapereOut;
				m_HiddenMode = HiddenMode.None;

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_NEWSPAPER_OFF);
			}
			break;
			case "Inv_Donut":
			case "Inv_RadioactiveDonut":
			case "Inv_LaxativeDonut":
			{
				data.Add("itemName", itemName);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", data);
				PutDonutDown(itemName);
			}
			break;
			case "Inv_Box":
			if(m_IsHiddenInBox == false)
			{
				// Stop snapshots and freezes the player, then m_Stopped is cleared so the player
				// can still walk inside the box using the box clips.
				Stop ();
				
				SetAnimation("Stand-04_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0.0f;

				animation.Play("Character_Pop");

				m_HiddenMode = HiddenMode.Box;
				m_Path = null;
				m_IsHiddenInBox = true;
				m_Stopped = false;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
				List<string> itemsToSave = new List<string>();
				itemsToSave.Add("Inv_Box");
				data.Add("itemsToSave", itemsToSave);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOX_IN);
			}
			else
			{
				Stop ();

				SetAnimation("Stand-01_000");
				transform.localScale = Vector3.one;
				m_CurrentAngle = 0.0f;

				animation.Play("Character_Pop");
				
				m_HiddenMode = HiddenMode.None;
				m_Path = null;
				m_IsHiddenInBox = false;
				m_Stopped = false;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");

				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOX_OUT);
			}
			break;
		}
	}
	
	
	
	/// <summary>
	/// Completion handler of Journal-Out. It returns to standing, re-enables movement and turns
	/// interactions and inventory back on.
	/// </summary>
	public void NewspapereOut(tk2dAnimatedSprite sprite, int clipId)
	{
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;
		
		m_Moving = false;
		m_Stopped = false;
		
		m_CanMove = true;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	
	/// <summary>
	/// Locks movement while the Pose clip plays. The donut type is remembered for OnDonutOnFloor,
	/// and only that donut stays usable.
	/// </summary>
	private void PutDonutDown(string donutType)
	{
		m_Moving = false;
		m_CanMove = false;
		m_Path = null;
		m_DonutType = donutType;
		
		SetAnimation("Pose_000");
		transform.localScale = Vector3.one;
		
		m_Animation.animationCompleteDelegate = OnDonutOnFloor;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		Hashtable data = new Hashtable();
		List<string> itemsToSave = new List<string>();
		itemsToSave.Add(donutType);
		data.Add("itemsToSave", itemsToSave);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PUT_DONUT);
	}

	/// <summary>
	/// Re-enables movement and asks listeners to spawn the donut 5 units below the character's
	/// position.
	/// </summary>
	private void OnDonutOnFloor(tk2dAnimatedSprite sprite, int clipId)
	{
		m_CanMove = true;
		
		SetAnimation("Stand-01_000");
		transform.localScale = Vector3.one;
		
		Vector3 position = transform.position;
		position.y -= 5; // Put the donut a little bit below Gary
		
		Hashtable data = new Hashtable();
		data.Add("position", position);
		data.Add("donutType", m_DonutType);
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddDonut", data);
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
	}
	#endregion

	#region MoveTo
	/// <summary>
	/// Clears m_Stopped first, since focus and suspicion calls leave it set. The flag is set after
	/// Move, and Update acts on it at arrival.
	/// </summary>
	public void MoveToDonut(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToDonut = true;
	}
	
	public void MoveToToilet(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToToilet = true;
	}
	
	public void MoveToBox(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToBox = true;
	}
	
	public void MoveToUnloadZone(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToUnloadZone = true;
	}
	
	public void MoveToElectricalPanel(GridPath path)
	{
		m_Stopped = false;
		Move(path);
		m_GoingToElectricalPanel = true;
	}
	
	public void SetOnConveyorBelt(bool onConveyorBelt)
	{
		m_OnConveyorBelt = onConveyorBelt;
	}
	#endregion

	#region EventOnFinish
	/// <summary>
	/// Completion handler of the eating clip started at arrival. It resumes the character, clears
	/// the delegate and requires a sibling to handle OnDonutEated.
	/// </summary>
	private void OnFinishEatDonut(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Stopped = false;

		m_Animation.animationCompleteDelegate = null;
		
		SendMessage("OnDonutEated", SendMessageOptions.RequireReceiver);
	}
	
	private void OnFinishLoadBox(tk2dAnimatedSprite sprite, int clipId)
	{
		// Do nothing, the animation will be made by the box model
		m_Animation.animationCompleteDelegate = null;

		NotificationCenter.DefaultCenter.PostNotification(this, "OnBoxLoaded");
	}

	private void OnFinishUnLoadBox(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Animation.animationCompleteDelegate = null;
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnBoxUnLoaded");
	}
	#endregion

	/// <summary>
	/// Reposts the matching inventory click so the existing toggle code leaves the box or the
	/// newspaper. The box is checked first.
	/// </summary>
	public void OnGameOver()
	{
		if (m_IsHiddenInBox)
		{
			// Get back out of the box (animation etc..)
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Box");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", data);
		}
		else if (m_HiddenMode == HiddenMode.Newspaper)
		{
			// Get out of the newspaper !!
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Newspaper");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", data);
		}
	}

	/// <summary>
	/// Stands the player in place, facing 0, with the crawl or normal idle clip, and drops the
	/// path.
	/// </summary>
	private void OnInteractionTriggered()
	{
		m_Moving = false;

		if(!m_IsCrawling)
		{
			SetAnimation("Stand-01_000");
			m_CurrentAngle = 0.0f;
		}
		else
		{
			SetAnimation("Stand-03_000");
			m_CurrentAngle = 0.0f;
		}
		
		m_Path = null;

		// Stop immediatly gary
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
	}

	/// <summary>
	/// Frame-event handler set by ActivateCoffeCup. It removes itself after posting, so the
	/// infection is reported once.
	/// </summary>
	private void OnDrinkInCoffeeCup(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnInfectedByLaxative");

		m_Animation.animationEventDelegate = null;
	}

	private void OnStartCutscene()
	{
		m_Moving = false;
		
		SetAnimation("Stand-01_000");
		m_CurrentAngle = 0.0f;
					
		m_Path = null;

		// Stop immediatly gary
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
	}

	#region Events PopTheBeans
	/// <summary>
	/// Only a character typing at the same ComputerPNJInteraction that was used gets surprised.
	/// </summary>
	private void OnBrokenComputerUsed(NotificationCenter.Notification notif)
	{
		ComputerPNJInteraction computer = (ComputerPNJInteraction)notif.data["computer"];

		// Check if the pnj is seated and looking at this computer
		if (m_CurrentAnim != null && m_CurrentAnim.Contains("Typing") && computer == m_Computer)
		{
			// He will be surprised
			SetSurprised();
		}
	}
	
	/// <summary>
	/// Reacts only when the notification's sender is this same game object.
	/// </summary>
	private void OnGoToCoffeeMachine(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject == this.gameObject)
		{
			m_CoffeeIcon.Activate();

			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PNJ_SURPRISED);
		}
	}


	private void OnArriveAtCoffeeMachine(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject == this.gameObject)
		{
			m_CoffeeIcon.DeActivate();
		}
	}

	/// <summary>
	/// Surprises every listening character except security, maintenance and cyborg characters, and
	/// objects whose names match the listed patterns.
	/// </summary>
	private void OnActivateDarkness()
	{
		SecurityAgent securityAgent = GetComponent<SecurityAgent>();
		MaintenanceAgent maintenanceAgent = GetComponent<MaintenanceAgent>();
		CyborgScientist cyborgScientist = GetComponent<CyborgScientist>();
		
		if(securityAgent != null || maintenanceAgent != null || cyborgScientist != null || name.Contains("Cursor") || name.Contains("Empty") ||
		   name.Contains("1_Load") || name.Contains("2_Load") || name.Contains("3_Load"))
		{
			return;
		}
		
		SetSurprised();
	}
	
	/// <summary>
	/// Uses the same exclusions, clears the surprise and restores the snapshot taken by
	/// SetSurprised.
	/// </summary>
	private void OnDeActivateDarkness()
	{
		SecurityAgent securityAgent = GetComponent<SecurityAgent>();
		MaintenanceAgent maintenanceAgent = GetComponent<MaintenanceAgent>();
		CyborgScientist cyborgScientist = GetComponent<CyborgScientist>();
		
		if(securityAgent != null || maintenanceAgent != null || cyborgScientist != null || name.Contains("Cursor") || name.Contains("Empty") ||
		   name.Contains("1_Load") || name.Contains("2_Load") || name.Contains("3_Load"))
		{
			return;
		}
		
		m_Stopped = false;
		m_IsSurprised = false;
		
		m_SurprisedIcon.DeActivate();
		
		m_CurrentAngle = m_AngleBeforeStop;
		SetAnimation(m_AnimBeforeStop);
		transform.localScale = m_ScaleBeforeStop;
		
		if (m_Computer != null && m_CurrentAnim.Contains("Typing"))
		{
			m_Computer.ActivateScreen(true);
		}
	}
	#endregion

	#region CutscenEvent
	/// <summary>
	/// Walks to a world position for a cutscene. The grid path ends with the target itself, divided
	/// by Grid.CELL_SIZE, before optimizing. With no goal flag set, arrival posts OnCutsceneEvent
	/// carrying onFinished.
	/// </summary>
	public void CutsceneMoveCharacter(Vector3 position, string onFinished)
	{
		m_Cutscene = true;
		m_CutsceneTarget = position;
		m_CutsceneEvent = onFinished;
		
		
		// Compute the path
		Vector2 myPosition = m_Grid.WorldToGrid(transform.position);
		
		Vector2 targetGridPos = m_Grid.WorldToGrid(m_CutsceneTarget);
		GridPath gridPath = m_Grid.ComputePathFinding(myPosition, targetGridPos);
		gridPath.Add(new Vector2(m_CutsceneTarget.x / Grid.CELL_SIZE, m_CutsceneTarget.y / Grid.CELL_SIZE));
		
		gridPath.Optimize(m_Grid);
		
		Move(gridPath);
	}
	#endregion

	#region Initial state
	/// <summary>
	/// Registers with DynamicSave and records the starting snapshot. It reads m_Item without a
	/// check, so the object needs an Item component.
	/// </summary>
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		
		m_InitialState = new State();
		m_InitialState.m_Position = transform.position;
		m_InitialState.m_Scale = transform.localScale;
		m_InitialState.m_Floor = m_CurrentFloor;
		
		if (m_Animation != null)
			m_InitialState.m_ClipId = m_Animation.clipId;
		m_InitialState.m_Height = m_Item.m_GroundHeight;
	}

	/// <summary>
	/// The player's position comes from playerPos instead of its transform. Scale and clip are not
	/// recorded.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
		{
			m_PreviousState = new State();
		}
		
		if (name == "Perso")
		{
			m_PreviousState.m_Position = playerPos;
		}
		else
		{
			m_PreviousState.m_Position = transform.position;
		}
		m_PreviousState.m_Floor = m_CurrentFloor;
		
		m_PreviousState.m_Height = m_Item.m_GroundHeight;
	}

	/// <summary>
	/// Objects with a NavPath keep their current position. A player on another floor switches back,
	/// deactivates the floor it was on and is reparented under the floor's "PlayerLayer".
	/// </summary>
	public void ResetToInitialState()
	{
		// If not a patrolling security (dizzy)
		if (GetComponent<NavPath>() == null)
		{
			transform.position = m_InitialState.m_Position;
		}
		transform.localScale = m_InitialState.m_Scale;
		if (name == "Perso")
		{
			if (m_CurrentFloor != m_InitialState.m_Floor)
			{
				Floor floor = m_CurrentFloor;
				ChangeFloor(m_InitialState.m_Floor);
				floor.gameObject.SetActive(false);
			}
			
			Transform playerLayer = m_CurrentFloor.transform.Find("PlayerLayer");
			transform.parent = playerLayer;
		}

		if (m_CoffeCup != null)
		{
			ActivateCoffeCup(true);
		}

		// Reparses the initial clip the same way Start does and resumes it if it was paused.
		if (m_Animation != null)
		{
			m_Animation.clipId = m_InitialState.m_ClipId;
			string anim = m_Animation.anim.clips[m_Animation.clipId].name;
			string[] splitAnim = anim.Split('_');
			m_CurrentAnim = splitAnim[0];
			m_CurrentAngle = int.Parse(splitAnim[1]);
			if (transform.localScale.x == -1)
				m_CurrentAngle = 360 - m_CurrentAngle;
			m_Animation.Play();
			if (m_Animation.Paused)
				m_Animation.Resume();
		}
		
		m_Item.ChangeHeight(m_InitialState.m_Height);
		
		
		m_Moving = false;
		m_Stopped = false;
		m_CanMove = true;
		m_Path = null;
		m_Step = 1;
		
		renderer.enabled = true;
		
		m_HiddenMode = HiddenMode.None;
		m_IsHiddenInBox = false;
		m_IsCrawling = false;
		
		m_GoingToDonut = false;
		m_GoingToToilet = false;
		m_GoingToBox = false;
		m_GoingToUnloadZone = false;
		m_GoingToElectricalPanel = false;
		
		m_IsSurprised = false;
	
		m_SurprisedIcon.DeActivate();

		m_CoffeeIcon.DeActivate();

		m_Cutscene = false;

		m_ProjectileHitTimer = -1.0f;
		m_VerificationTimer = -1.0f;

		m_OnConveyorBelt = false;
	}
	#endregion

	/// <summary>
	/// Position rules: the player goes to the previous snapshot, a non-dizzy object without a
	/// NavPath goes to its initial position, and a non-dizzy NavPath object goes to its previous
	/// one. Dizzy objects stay put and keep their path. Scale and clip always come from the initial
	/// snapshot.
	/// </summary>
	public void ResetToPreviousState()
	{
		KnockOut dizzy = GetComponent<KnockOut>();
		SecurityAgent secuAgent = GetComponent<SecurityAgent>();
		
		// WARNING : this function is called at another framerate than the player !!! (superslomo) so the position is not the same...
		// It lead to a sync issue between Gary and the reset cursor
		if(name == "Perso")
			transform.position = m_PreviousState.m_Position;
		else 
		{
			if (GetComponent<NavPath>() == null && ((dizzy == null || !dizzy.IsDizzy()) && (secuAgent == null || !secuAgent.IsDizzy())))
			{
				transform.position = m_InitialState.m_Position;
			}
			else if((dizzy == null || !dizzy.IsDizzy()) && (secuAgent == null || !secuAgent.IsDizzy()))
			{
				transform.position = m_PreviousState.m_Position;
			}
		}
		transform.localScale = m_InitialState.m_Scale;
		if (name == "Perso")
		{
			if (m_CurrentFloor != m_PreviousState.m_Floor)
			{
				Floor floor = m_CurrentFloor;
				ChangeFloor(m_PreviousState.m_Floor);
				floor.gameObject.SetActive(false);
			}
			
			Transform playerLayer = m_CurrentFloor.transform.Find("PlayerLayer");
			transform.parent = playerLayer;
		}
		
		if (m_CoffeCup != null)
		{
			ActivateCoffeCup(true);
		}

		if (m_Animation != null)
		{
			m_Animation.clipId = m_InitialState.m_ClipId;
			string anim = m_Animation.anim.clips[m_Animation.clipId].name;
			string[] splitAnim = anim.Split('_');
			m_CurrentAnim = splitAnim[0];
			m_CurrentAngle = int.Parse(splitAnim[1]);
			if (transform.localScale.x == -1)
				m_CurrentAngle = 360 - m_CurrentAngle;
			m_Animation.Play();
			if (m_Animation.Paused)
				m_Animation.Resume();
		}
		
		if (m_PreviousState != null)
		{
			m_Item.ChangeHeight(m_PreviousState.m_Height);
		}

		if((dizzy == null || !dizzy.IsDizzy()) && (secuAgent == null || !secuAgent.IsDizzy()))
		{
			m_Moving = false;
			m_Path = null;
		}

		m_Stopped = false;
		m_CanMove = true;
		
		m_Step = 1;
		
		renderer.enabled = true;
		
		m_HiddenMode = HiddenMode.None;
		m_IsHiddenInBox = false;
		m_IsCrawling = false;
		
		m_GoingToDonut = false;
		m_GoingToToilet = false;
		m_GoingToBox = false;
		m_GoingToUnloadZone = false;
		m_GoingToElectricalPanel = false;

		m_IsSurprised = false;
		
		m_SurprisedIcon.DeActivate();
		
		m_CoffeeIcon.DeActivate();
		
		m_Cutscene = false;
		
		m_ProjectileHitTimer = -1.0f;
		m_VerificationTimer = -1.0f;

		m_OnConveyorBelt = false;
	}
}
