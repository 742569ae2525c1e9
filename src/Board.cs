/*
 * Repairs a level after it is loaded or edited by rewiring the serialized references of scene
 * components. RepairLevel looks up the player object "Perso" and the "Main" object, takes the
 * shared managers from Main, then walks each component type present in the scene and assigns those
 * managers plus sibling, parent or child components. Some passes read fields that earlier passes
 * set, so the order of the loops matters. A final pass re-applies every item's height once floors
 * and boards are linked. ListAtlas is a separate logging helper for sprite collections.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Level Structure/Board")]
public class Board : MonoBehaviour
{
	public float m_RelativeHeight;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	//Find all references to repair board
	public void RepairLevel()
	{
		// Precondition: active objects named "Perso" and "Main" must exist, because
		// GameObject.Find returns null otherwise and later loops dereference both.
		GameObject perso = GameObject.Find ("Perso");
		GameObject mainCamera = GameObject.Find ("Main");
		// Every manager comes from components on the Main object; if one is missing, null is what
		// gets assigned to every field below that uses it.
		InputScheduler inputScheduler = mainCamera.GetComponent<InputScheduler>();
		IconLoader iconLoader = mainCamera.GetComponent<IconLoader>();
		GameManager gameManager = mainCamera.GetComponent<GameManager>();
		TimeManager timeManger = mainCamera.GetComponent<TimeManager>();
		DynamicSave dynamicSave = mainCamera.GetComponent<DynamicSave>();
		DonutsManager donutManager = mainCamera.GetComponent<DonutsManager>();
	
		//CameraZone
		foreach(CameraZone cameraZone in FindObjectsOfType(typeof(CameraZone)))
		{
			// Segments are rebuilt from the zone's whole subtree, so segments added or removed in
			// the hierarchy are picked up here.
			cameraZone.m_Segments = cameraZone.GetComponentsInChildren<CameraSegment>();
		}
		foreach(CameraZoneGroup cameraZoneGroup in FindObjectsOfType(typeof(CameraZoneGroup)))
		{
			cameraZoneGroup.m_Zones = cameraZoneGroup.GetComponentsInChildren<CameraZone>();
			cameraZoneGroup.m_DynamicSave = dynamicSave;
		}

		//Fog
		foreach(Fog tmp in FindObjectsOfType(typeof(Fog)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}
		//Followers
		foreach(GameCameraBase tmp in FindObjectsOfType(typeof(GameCameraBase)))
		{
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_Player = perso;
			tmp.m_InputScheduler = inputScheduler;
			tmp.m_TimeManager = timeManger;
			// The zone group is the first CameraZoneGroup found under Perso's grandparent, so
			// every camera gets the group that sits next to the player rather than one on another
			// floor.
			tmp.m_ZoneGroup = perso.transform.parent.parent.GetComponentInChildren<CameraZoneGroup>();
		}

		//Moving objects
		foreach (MovingObject movingObject in FindObjectsOfType(typeof(MovingObject)))
		{
			// The floor is looked for on the grandparent first, then one level higher, so a moving
			// object may sit either directly in a floor's child group or one group deeper.
			movingObject.m_CurrentFloor = movingObject.transform.parent.parent.GetComponent<Floor>();
			if(movingObject.m_CurrentFloor == null)
			{
				movingObject.m_CurrentFloor = movingObject.transform.parent.parent.parent.GetComponent<Floor>();
			}
			// Needs a floor from the step above; the grid is the first Grid under that floor,
			// which Floor.Create places on the Tilemap child.
			movingObject.m_Grid =  movingObject.m_CurrentFloor.GetComponentInChildren(typeof(Grid)) as Grid;
			movingObject.m_Item = movingObject.GetComponent<Item>();
			movingObject.m_VisionCone = movingObject.GetComponent<VisionCone>();
			movingObject.m_TimeManager = timeManger;
			movingObject.m_DynamicSave = dynamicSave;
			movingObject.m_IconLoader = iconLoader;
		}
		
		//Navpaths
		foreach(NavPath tmp in FindObjectsOfType(typeof(NavPath)))
		{
			// A path drives the MovingObject on the same GameObject.
			tmp.m_MovingObject = tmp.GetComponent<MovingObject>();
			tmp.m_TimeManager = timeManger;
			tmp.m_DynamicSave = dynamicSave;
		}
		//Security agents
		foreach(SecurityAgent tmp in FindObjectsOfType(typeof(SecurityAgent)))
		{
			// Agents expect their vision cone, mover and path as sibling components on one
			// GameObject.
			tmp.m_VisionCone = tmp.GetComponent<VisionCone> ();
			tmp.m_MovingObject = tmp.GetComponent<MovingObject>();
			tmp.m_NavPath = tmp.GetComponent<NavPath>();
			tmp.m_DonutManager = donutManager;
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_IconLoader = iconLoader;
			tmp.m_TimeManager = timeManger;
		}

		//Vision cones
		foreach (VisionCone visionCone in FindObjectsOfType(typeof(VisionCone)))
		{
			// Must run after the MovingObject pass, since the ground layer below is read through
			// m_MovingObject.m_CurrentFloor set there.
			visionCone.m_MovingObject = visionCone.GetComponent<MovingObject>();
			visionCone.m_SecurityAgent = visionCone.GetComponent<SecurityAgent>();
			visionCone.m_Player = perso.GetComponent<MovingObject>();
			// GroundLayer is found by its exact child name, the one Floor.Create gives it.
			visionCone.m_GroundLayer = visionCone.m_MovingObject.m_CurrentFloor.transform.Find("GroundLayer");
			visionCone.m_GameManager = gameManager;
			visionCone.m_TimeManager = timeManger;
			visionCone.m_IconLoader = iconLoader;
			visionCone.m_DynamicSave = dynamicSave;
		}
		
		//Knock Out
		foreach (KnockOut tmp in FindObjectsOfType(typeof(KnockOut)))
		{
			tmp.m_TimeManager = timeManger;
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
		}
		//LaxativeSensibility
		foreach (LaxativeSensibility tmp in FindObjectsOfType(typeof(LaxativeSensibility)))
		{
			// Like an agent, this links to its sibling mover, cone and path.
			tmp.m_MovingObject = tmp.GetComponent<MovingObject>();
			tmp.m_VisionCone = tmp.GetComponent<VisionCone>();
			tmp.m_NavPath = tmp.GetComponent<NavPath>();
			tmp.m_TimeManager = timeManger;
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
		}

		//Items
		foreach (Item item in FindObjectsOfType(typeof(Item)))
		{
			// Items may sit up to three levels below their floor; each fallback climbs one more
			// parent, e.g. Floor > group > container > item needs the third lookup.
			item.m_Floor = item.transform.parent.parent.GetComponent<Floor>();
			if(item.m_Floor==null)
			{
				item.m_Floor = item.transform.parent.parent.parent.GetComponent<Floor>();
			}
			if(item.m_Floor==null)
			{
				item.m_Floor = item.transform.parent.parent.parent.parent.GetComponent<Floor>();
			}
			// The board must be the floor's direct parent.
			item.m_Board = item.m_Floor.transform.parent.GetComponent<Board>();
			// The item's grid is read from the tilemap object, matching Floor.Create where Grid
			// and tk2dTileMap share the Tilemap object.
			item.m_Tilemap = item.m_Floor.GetComponentInChildren<tk2dTileMap>();
			item.m_Grid = item.m_Tilemap.GetComponent<Grid>();
		}
		
		//Windows
		foreach (BreakableWindow tmp in FindObjectsOfType(typeof(BreakableWindow)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}
		
		//Interactions
		//To manage before all interactions use item, m_Item and m_Tilemap must be initialized first
		
		foreach (BankInteraction tmp in FindObjectsOfType(typeof(BankInteraction)))
		{
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_GameManager = gameManager;
		}
		
		foreach (ChairInteraction tmp in FindObjectsOfType(typeof(ChairInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (ClimbInteraction tmp in FindObjectsOfType(typeof(ClimbInteraction)))
		{
			tmp.m_IconLoader = iconLoader;
		}

		foreach (FallInteraction tmp in FindObjectsOfType(typeof(FallInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_IconLoader = iconLoader;
			tmp.m_TimeManager = timeManger;
		}
		
		foreach (CupboardInteraction tmp in FindObjectsOfType(typeof(CupboardInteraction)))
		{
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
		}

			//* DistributorInteraction se trouve generalement sur le sol, pas sur les items *//
		foreach (DistributorInteraction tmp in FindObjectsOfType(typeof(DistributorInteraction)))
		{
			// Distributors take the grid from their grandparent's subtree instead of from an item.
			tmp.m_Grid = tmp.transform.parent.parent.GetComponentInChildren<Grid>();
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (DonutBoxInteraction tmp in FindObjectsOfType(typeof(DonutBoxInteraction)))
		{
			tmp.m_IconLoader = iconLoader;
		}
		
		foreach (DoorInteraction tmp in FindObjectsOfType(typeof(DoorInteraction)))
		{
			tmp.m_Item = tmp.GetComponent<Item>();
		}
		
		foreach (GoDownInteraction tmp in FindObjectsOfType(typeof(GoDownInteraction)))
		{
			tmp.m_IconLoader = iconLoader;
		}

		foreach (InteractiveObject tmp in FindObjectsOfType(typeof(InteractiveObject)))
		{
			tmp.m_Floor = tmp.transform.parent.parent.GetComponent<Floor>();
			if(tmp.m_Floor==null)
			{
				tmp.m_Floor = tmp.transform.parent.parent.parent.GetComponent<Floor>();
			}
			tmp.m_Item = tmp.GetComponent<Item>();
		}	

		foreach (PhotocopierPNJInteraction tmp in FindObjectsOfType(typeof(PhotocopierPNJInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (PickableObjectInteraction tmp in FindObjectsOfType(typeof(PickableObjectInteraction)))
		{
			tmp.m_Item = tmp.GetComponent<Item>();
			// The animated object is optional; its Item is linked only when one is assigned.
			if(tmp.m_AnimatedObject!=null)
			{
				tmp.m_AnimatedItem = tmp.m_AnimatedObject.GetComponent<Item> ();
			}
			tmp.m_IconLoader = iconLoader;
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_GameManager = gameManager;
		}

		foreach (SecurityDoorInteraction tmp in FindObjectsOfType(typeof(SecurityDoorInteraction)))
		{
			tmp.m_Item = tmp.GetComponent<Item>();
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (CoffeeCupInteraction tmp in FindObjectsOfType(typeof(CoffeeCupInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (ConveyorBelt tmp in FindObjectsOfType(typeof(ConveyorBelt)))
		{
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_TimeManager = timeManger;
		}
		foreach (ConveyorBeltJumpInteraction tmp in FindObjectsOfType(typeof(ConveyorBeltJumpInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_IconLoader = iconLoader;
		}
		foreach (ConveyorBeltObjectInteraction tmp in FindObjectsOfType(typeof(ConveyorBeltObjectInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (SecurityScannerInteraction tmp in FindObjectsOfType(typeof(SecurityScannerInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		foreach (TrolleyInteraction tmp in FindObjectsOfType(typeof(TrolleyInteraction)))
		{
			tmp.m_DynamicSave = dynamicSave;
			tmp.m_IconLoader = iconLoader;
			tmp.m_TimeManager = timeManger;
			
		}

		foreach (Grid tmp in FindObjectsOfType(typeof(Grid)))
		{
			tmp.m_TileMap = tmp.GetComponent<tk2dTileMap>();
			// Each Grid needs m_Cursor assigned beforehand; the cursor's Item is cached from it.
			tmp.m_CursorItem = tmp.m_Cursor.GetComponent<Item>();
			tmp.m_InputScheduler = inputScheduler;
			tmp.m_GameManager = gameManager;
			tmp.m_DynamicSave = dynamicSave;
		}
	foreach (MonologTrigger tmp in FindObjectsOfType(typeof(MonologTrigger)))
	{
		tmp.m_IconLoader = iconLoader;
	}

		// Triggers have no deeper fallback: the floor must be their grandparent, as for a trigger
		// under the Triggers group that Floor.Create builds.
		foreach (Trigger tmp in FindObjectsOfType(typeof(Trigger)))
		{
			tmp.m_Floor = tmp.transform.parent.parent.GetComponent<Floor>();
			tmp.m_Player = perso.GetComponent<MovingObject>();
		}

		foreach (TriggerBase tmp in FindObjectsOfType(typeof(TriggerBase)))
		{
			tmp.m_DynamicSave = dynamicSave;
		}

		//Adapt item depth
		Item[] items = (Item[])FindObjectsOfType(typeof(Item));
		foreach(Item item in items)
		{
			// Runs last so each item already has its floor, board, tilemap and grid; feeding an
			// item its own height back re-applies depth with those links in place.
			item.ChangeHeight(item.GetHeight());
		}
	}

	
	
	//To debug atlas
	private void ListAtlas()
	{
		// Gathers distinct collection names over all sprites, including inactive ones, and for
		// sprites of the "Boss03" collection logs the sprite and every ancestor name up to the
		// root.
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		tk2dBaseSprite[] sprites = (tk2dBaseSprite[])FindObjectsOfTypeAll(typeof(tk2dBaseSprite));
		
		foreach (tk2dBaseSprite sprite in sprites)
		{
			if(sprite.Collection!=null)
			{
				// The list keeps names unique by checking Contains before each Add.
				if(!names.Contains(sprite.Collection.name))
				{
					names.Add(sprite.collection.name);
				}
				if(sprite.Collection.name=="Boss03")
				{
					Debug.Log(sprite.name);		
					Transform t = sprite.transform;
					// Walks parents until the root, logging the starting name first so the full
					// path shows from leaf to top.
					while (t.parent != null)
					{
						Debug.Log (t.name);
						t = t.parent;
					}
				}
			}
		}
		// Names are printed once all sprites are scanned, framed by a header and a separator line.
		Debug.Log ("COLLECTIONS : ");
		foreach(string name in names)
		{
			Debug.Log(name);
		}		
		Debug.Log ("-------------- : ");
	}
}
