/*
 * Builds the fixed hierarchy a floor needs and draws its tile grid in the editor. Create makes a
 * Floor object with named children: a Tilemap holding the tk2dTileMap and Grid, groups for decor,
 * batching, colliders, triggers, animated sprites and interactive objects, plus PlayerLayer,
 * GroundLayer, CameraZoneGroup, Roof and NavPoints. Other code finds these children by name, so
 * they must keep them.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Level Structure/Floor")]
public class Floor : MonoBehaviour
{
	public bool m_ShowGrid = true;
	public Color m_GridColor = Color.red;
	public float m_GridDepth = -100.0f;

	public static Floor Create(Board board)
	{
		GameObject go = new GameObject();
		Floor floor = go.AddComponent<Floor>();

		GameObject tilemap = new GameObject("Tilemap");
		tk2dTileMap tileMapComp = tilemap.AddComponent<tk2dTileMap>();
		// The tilemap is built before the Grid is attached, and the Grid gets its tilemap directly
		// rather than through a later lookup.
		tileMapComp.Build(tk2dTileMap.BuildFlags.ForceBuild);
		Grid grid = tilemap.AddComponent<Grid>();
		grid.m_TileMap = tileMapComp;
		// Managers are searched scene-wide here; if none exists the field is left null.
		grid.m_DynamicSave = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
		grid.m_InputScheduler = FindObjectOfType(typeof(InputScheduler)) as InputScheduler;

		tilemap.transform.parent = go.transform;


		GameObject staticDecor = new GameObject("StaticDecor");
		StaticDecor staticDecorScript = staticDecor.AddComponent<StaticDecor>();
		tk2dStaticSpriteBatcher staticDecorBatcher = staticDecor.AddComponent<tk2dStaticSpriteBatcher>();
		// Positions are set while the child is still at the root; the new parent sits at the
		// origin, so each child keeps that z as its local depth, e.g. -1 for decor and -0.5 for
		// the ground layer.
		staticDecor.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		staticDecor.transform.parent = go.transform;

		GameObject upperItemBatcher = new GameObject("UpperItemBatcher");
		UpperItemBatcher upperItemBatcherScript = upperItemBatcher.AddComponent<UpperItemBatcher>();
		tk2dStaticSpriteBatcher upperItemBatcherBatcher = upperItemBatcher.AddComponent<tk2dStaticSpriteBatcher>();
		upperItemBatcher.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		upperItemBatcher.transform.parent = go.transform;

		GameObject colliders = new GameObject("Colliders");
		GridPainter painter = colliders.AddComponent<GridPainter>();
		colliders.transform.parent = go.transform;

		GameObject triggers = new GameObject("Triggers");
		TriggersGroup triggersGroup = triggers.AddComponent<TriggersGroup>();
		triggers.transform.parent = go.transform;

		GameObject animatedSprites = new GameObject("AnimatedSprites");
		AnimatedSprites animatedSpritesComp = animatedSprites.AddComponent<AnimatedSprites>();
		animatedSprites.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		animatedSprites.transform.parent = go.transform;

		GameObject interactiveObjects = new GameObject("InteractiveObjectGroup");
		interactiveObjects.AddComponent<InteractiveObjectGroup>();
		interactiveObjects.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		interactiveObjects.transform.parent = go.transform;

		GameObject playerLayer = new GameObject("PlayerLayer");
		playerLayer.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		playerLayer.transform.parent = go.transform;

		GameObject groundLayer = new GameObject("GroundLayer");
		groundLayer.transform.position = new Vector3(0.0f, 0.0f, -0.5f);
		groundLayer.transform.parent = go.transform;

		GameObject cameraZoneGroup = new GameObject("CameraZoneGroup");
		cameraZoneGroup.AddComponent<CameraZoneGroup>();
		cameraZoneGroup.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		cameraZoneGroup.transform.parent = go.transform;

		GameObject roof = new GameObject("Roof");
		// Only Roof is marked static among these children.
		roof.isStatic = true;
		roof.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		roof.transform.parent = go.transform;

		GameObject navPoints = new GameObject("NavPoints");
		navPoints.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		navPoints.transform.parent = go.transform;

		return floor;
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnDrawGizmos()
	{
		if (m_ShowGrid)
		{

			// Depends on a child named exactly "Tilemap"; without it, this lookup throws every
			// time gizmos are drawn.
			tk2dTileMap tileMap = transform.FindChild("Tilemap").gameObject.GetComponent<tk2dTileMap>();

			Gizmos.color = m_GridColor;
			// The <= gives one more line than cells: height 2 draws lines at y = 0, 1 and 2, each
			// spanning width * partitionSizeX.
			for (int y = 0; y <= tileMap.height; ++y)
			{
				// Lines are drawn at m_GridDepth, -100 by default, rather than at the tilemap's
				// own z.
				Vector3 start = tileMap.transform.position + new Vector3(0, y * tileMap.partitionSizeY, m_GridDepth);
				Gizmos.DrawLine(start, start + new Vector3(tileMap.width * tileMap.partitionSizeX, 0, 0));
			}
			for (int x = 0; x <= tileMap.width; ++x)
			{
				Vector3 start = tileMap.transform.position + new Vector3(x * tileMap.partitionSizeX, 0, m_GridDepth);
				Gizmos.DrawLine(start, start + new Vector3(0, tileMap.height * tileMap.partitionSizeY, 0));
			}
		}
	}
}
