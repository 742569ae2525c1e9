/*
 * Holds the walkable grid of one floor and answers path, walkability and sight queries over it. A
 * point is free when it lies inside the tile map, its m_DefaultGrid value is 0 or an opened
 * negative value, and no registered collider zone contains it. Pathfinding, line checks, the
 * nearest-free search and click handling all build on IsFree. ProcessInput turns a click into a
 * grid target, runs a search from the player, shortens the path with GridPath.Optimize and hands
 * it to the player.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The walkable grid of a floor over its tile map: one point every 32 world units.
/// <para> m_DefaultGrid holds a value a point: 0 free, 1 wall, a negative area value closed until OnAddOpenedValue opens it. </para>
/// <para> Items' collider zones block the points they cover, their occluders stop sight. A click on a free point walks the player there. </para>
/// <para> The opened values follow the level's save: a retry closes them all, a game over opens the saved ones. </para>
/// </summary>
[AddComponentMenu("Scripts/Level Structure/Grid")]
public class Grid : MonoBehaviour, IInputListener, IStateObject
{
	/// <summary>
	/// Spacing of grid points in world units: grid point (x, y) sits at world (x*32, y*32).
	/// </summary>
	public const float CELL_SIZE = 32.0f;

	public tk2dTileMap m_TileMap;
	/// <summary>
	/// Row-major, one value per tile: the index is y * width + x.
	/// </summary>
	public int[] m_DefaultGrid;
	public GameObject m_Cursor;
	public Item m_CursorItem;
	public InputScheduler m_InputScheduler;
	public GameManager m_GameManager;
	public DynamicSave m_DynamicSave;

	private List<RaycastZone> m_ColliderZones = new List<RaycastZone>();
	private List<RaycastZone> m_Occluders = new List<RaycastZone>();
	/// <summary>
	/// Negative area values that are currently open. A point holding such a value is walkable only
	/// while its value is in this list.
	/// </summary>
	private List<int> m_OpenedValues = new List<int>();
	private List<int> m_PreviousOpenedValues = new List<int>();
	private MovingObject m_Player;

	void Start()
	{
		// A missing or wrongly sized grid is replaced by one of zeros, so every point starts free
		// and indexing in IsFree stays in range.
		if (m_DefaultGrid == null || m_DefaultGrid.Length != m_TileMap.width * m_TileMap.height)
			m_DefaultGrid = new int[m_TileMap.width * m_TileMap.height];
		if (m_Cursor != null)
			m_Cursor.SetActive(false);

		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddOpenedValue");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRemoveOpenedValue");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");

		if (m_InputScheduler != null)
			Register();
		SaveInitialState();
	}

	#region IInputListener methods
	public int GetPriority()
	{
		return (int)InputScheduler.InputPriority.GridPriority;
	}

	public void Register()
	{
		m_InputScheduler.RegisterListener(this);
	}

	public bool ProcessInput()
	{
		// Every early exit returns true. Only a move that actually starts returns false.
		if (m_Player == null || !InputWrapper.Wrapper.GetMouseClic() || (m_GameManager != null && (m_GameManager.IsPaused() || m_GameManager.IsInCutscene())))
			return true;
		if (!m_Player.CanMove() || m_Player.IsStopped())
			return true;

		Ray ray = Camera.main.ScreenPointToRay(InputWrapper.Wrapper.GetMousePosition());
		// The ray origin's x and y are rounded to the nearest grid point, so a click at world (50,
		// 10) targets point (2, 0).
		Vector2 target = WorldToGrid(ray.origin);
		if (!IsFree((int)target.x, (int)target.y))
			return true;

		GridPath path = ComputePathFinding(WorldToGrid(m_Player.transform.position), target);
		if (path == null)
			return true;
		path.Optimize(this);
		ShowCursor(new Vector3(target.x * CELL_SIZE, target.y * CELL_SIZE, 0));
		m_Player.Move(path);
		return false;
	}
	#endregion

	public Vector2 WorldToGrid(Vector3 position)
	{
		// Rounds to the nearest point rather than flooring. Mathf.RoundToInt rounds halves to
		// even, so world x 16 (0.5) gives 0 and world x 48 (1.5) gives 2.
		return new Vector2(Mathf.RoundToInt(position.x / CELL_SIZE), Mathf.RoundToInt(position.y / CELL_SIZE));
	}

	public bool IsFree(int x, int y)
	{
		if (x < 0 || y < 0 || x >= m_TileMap.width || y >= m_TileMap.height)
			return false;
		int value = m_DefaultGrid[y * m_TileMap.width + x];
		// Positive values are walls. Negative values are free only while opened. Zero falls
		// through to the collider test.
		if (value > 0 || (value < 0 && !m_OpenedValues.Contains(value)))
			return false;
		Vector2 world = new Vector2(x * CELL_SIZE, y * CELL_SIZE);
		// Collider zones are in world units, so the grid point is converted back to world units
		// before testing.
		return !m_ColliderZones.Exists(zone => zone.Contains(world));
	}

	/// <summary>Does a straight line between two grid points stay on free points</summary>
	public bool IsLineFree(Vector2 from, Vector2 to)
	{
		// Takes four samples per grid unit of length, plus one. From (0,0) to (3,0) this gives 13
		// steps and 14 samples.
		int steps = Mathf.FloorToInt(Vector2.Distance(from, to) * 4) + 1;
		for (int i = 0; i <= steps; ++i)
		{
			Vector2 point = from + (to - from) * ((float)i / steps);
			// Each sample is tested at the four grid points around it. The line therefore has to
			// clear every point it passes between, not just the nearest one.
			if (!IsFree(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.y)) || !IsFree(Mathf.FloorToInt(point.x + 0.999f), Mathf.FloorToInt(point.y + 0.999f))
			    || !IsFree(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.y + 0.999f)) || !IsFree(Mathf.FloorToInt(point.x + 0.999f), Mathf.FloorToInt(point.y)))
				return false;
		}
		return true;
	}

	/// <summary>Shortest path over free points (8 directions, no corner cutting), or null; at least two points, the start cell twice when it is the end</summary>
	public GridPath ComputePathFinding(Vector2 start, Vector2 end)
	{
		int width = m_TileMap.width;
		int startIndex = (int)start.y * width + (int)start.x;
		int endIndex = (int)end.y * width + (int)end.x;
		// Only the end must be free; the start is only bounds-checked. A character standing on a
		// blocked point can therefore still leave it.
		if (!IsFree((int)end.x, (int)end.y) || start.x < 0 || start.y < 0 || start.x >= width || start.y >= m_TileMap.height)
			return null;

		Dictionary<int, float> cost = new Dictionary<int, float>();
		Dictionary<int, int> previous = new Dictionary<int, int>();
		// Entries are ordered by cost so far plus the straight-line distance to the end.
		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		cost[startIndex] = 0;
		open.Enqueue(startIndex, 0);
		while (open.Count > 0)
		{
			int current = open.Dequeue();
			if (current == endIndex)
				break;
			int cx = current % width, cy = current / width;
			for (int dx = -1; dx <= 1; ++dx)
			{
				for (int dy = -1; dy <= 1; ++dy)
				{
					int nx = cx + dx, ny = cy + dy;
					// A diagonal move needs both orthogonal neighbours to be free, so a path never
					// cuts a wall corner.
					if ((dx == 0 && dy == 0) || !IsFree(nx, ny) || (dx != 0 && dy != 0 && (!IsFree(cx + dx, cy) || !IsFree(cx, cy + dy))))
						continue;
					int next = ny * width + nx;
					float nextCost = cost[current] + (dx != 0 && dy != 0 ? 1.414f : 1.0f);
					// A neighbour is queued only when it is reached for the first time or more
					// cheaply than before. Older queue entries stay in the queue and are expanded
					// again when dequeued.
					if (!cost.ContainsKey(next) || nextCost < cost[next])
					{
						cost[next] = nextCost;
						previous[next] = current;
						open.Enqueue(next, nextCost + Vector2.Distance(new Vector2(nx, ny), end));
					}
				}
			}
		}
		if (!cost.ContainsKey(endIndex))
			return null;

		List<Vector2> points = new List<Vector2>();
		// Follows the parent links back from the end, inserting at the front so the points run
		// from start to end. The start itself is added afterwards.
		for (int index = endIndex; index != startIndex; index = previous[index])
			points.Insert(0, new Vector2(index % width, index / width));
		points.Insert(0, start);
		if (points.Count == 1)
			points.Add(end);
		return new GridPath(points);
	}

	/// <summary>The free grid point nearest a world position</summary>
	public bool SelectNearestFreeCross(Vector3 position, out Vector2 cross)
	{
		// Compares squared world distances. When no point is free it returns false and cross stays
		// (0,0).
		cross = Vector2.zero;
		float best = float.MaxValue;
		for (int x = 0; x < m_TileMap.width; ++x)
		{
			for (int y = 0; y < m_TileMap.height; ++y)
			{
				float distance = (new Vector2(x * CELL_SIZE, y * CELL_SIZE) - (Vector2)position).sqrMagnitude;
				if (distance < best && IsFree(x, y))
				{
					best = distance;
					cross = new Vector2(x, y);
				}
			}
		}
		return best < float.MaxValue;
	}

	/// <summary>Does the segment cross an occluder</summary>
	public bool CheckOcclusion(Vector3 from, Vector3 to)
	{
		// Samples every 4 world units and tests only occluders, whereas IsLineFree works in grid
		// units.
		int steps = Mathf.FloorToInt(Vector3.Distance(from, to) / 4) + 1;
		for (int i = 0; i <= steps; ++i)
		{
			Vector2 point = from + (to - from) * ((float)i / steps);
			if (m_Occluders.Exists(zone => zone.Contains(point)))
				return true;
		}
		return false;
	}

	public void AddColliderZone(RaycastZone zone)
	{
		m_ColliderZones.Add(zone);
	}

	public void RemoveColliderZone(RaycastZone zone)
	{
		m_ColliderZones.Remove(zone);
	}

	public void AddOccluder(RaycastZone zone)
	{
		m_Occluders.Add(zone);
	}

	public void RemoveOccluder(RaycastZone zone)
	{
		m_Occluders.Remove(zone);
	}

	public void ShowCursor(Vector3 position)
	{
		if (m_Cursor == null)
			return;
		m_Cursor.SetActive(true);
		m_Cursor.transform.position = position;
	}

	public void PlayerArrived()
	{
		if (m_Cursor != null)
			m_Cursor.SetActive(false);
	}

	public void AddPlayer(MovingObject player)
	{
		m_Player = player;
	}

	public void MovePlayerPosition(GameObject player)
	{
		if (m_Player == null || m_Player.gameObject != player)
			return;
		if (!m_Player.IsMoving())
			PlayerArrived();
	}

	private void OnAddOpenedValue(NotificationCenter.Notification notif)
	{
		// The notification data must hold an int under "value". Duplicates are ignored, so a
		// single removal closes the area again.
		int value = (int)notif.data["value"];
		if (!m_OpenedValues.Contains(value))
			m_OpenedValues.Add(value);
	}

	private void OnRemoveOpenedValue(NotificationCenter.Notification notif)
	{
		m_OpenedValues.Remove((int)notif.data["value"]);
	}

	private void OnGamePreReset()
	{
		PlayerArrived();
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		// Takes a copy, so areas opened later do not change the snapshot.
		m_PreviousOpenedValues = new List<int>(m_OpenedValues);
	}

	public void ResetToInitialState()
	{
		// A retry closes every area.
		m_OpenedValues.Clear();
	}

	public void ResetToPreviousState()
	{
		m_OpenedValues = new List<int>(m_PreviousOpenedValues);
	}
}
