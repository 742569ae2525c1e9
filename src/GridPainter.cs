#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine;
using System.Collections.Generic;

public class GridPainter : MonoBehaviour
{
	public Grid m_Grid;
	public int m_SizeX;
	public int m_SizeY;
	[SerializeField]
	public List<int> m_Values;
	[SerializeField]
	public List<Color> m_Colors;

	// Use this for initialization
	void Start ()
	{
		enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	void OnDrawGizmosSelected()
	{
		if (m_Grid != null && m_Grid.m_DefaultGrid != null && m_Colors != null)
		{
			Vector3 pos = Vector3.zero;
			Vector3 size = Vector3.one * 5.0f;
			pos.z = -200;

			for (int x = 0; x < m_SizeX; ++x)
			{
				for (int y = 0; y < m_SizeY; ++y)
				{
					int index = m_Values.IndexOf(m_Grid.m_DefaultGrid[y * m_SizeX + x]);
					if (index < 0)
						continue;
					Gizmos.color = m_Colors[index];
					pos.x = x * Grid.CELL_SIZE;
					pos.y = y * Grid.CELL_SIZE;
					Gizmos.DrawCube(pos, size);
				}
			}
		}
	}
}
