using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path of grid points (one grid unit is 32 world units).
/// </summary>
public class GridPath
{
	private List<Vector2> m_Points = new List<Vector2>();

	public GridPath(IEnumerable<Vector2> points)
	{
		m_Points.AddRange(points);
	}

	/// <summary>The point of that index, in world units</summary>
	public Vector2 GetNextPoint(int index)
	{
		return m_Points[index] * Grid.CELL_SIZE;
	}

	public int Size()
	{
		return m_Points.Count;
	}

	public void Add(Vector2 gridPoint)
	{
		m_Points.Add(gridPoint);
	}

	/// <summary>Drops the points that a straight free line can skip</summary>
	public void Optimize(Grid grid)
	{
		List<Vector2> optimized = new List<Vector2>();
		int current = 0;
		optimized.Add(m_Points[0]);
		while (current < m_Points.Count - 1)
		{
			int next = m_Points.Count - 1;
			while (next > current + 1 && !grid.IsLineFree(m_Points[current], m_Points[next]))
				--next;
			optimized.Add(m_Points[next]);
			current = next;
		}
		m_Points = optimized;
	}
}
