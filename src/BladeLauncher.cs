/*
 * Tracks whether the blade is active and, on first activation, caches the player, its movement
 * grid, the transforms of every vision-cone holder and those of every photocopier, electrical
 * panel and computer interaction in the scene. GetBladeIcon and Fire measure the squared distance
 * on the XY plane from the player to each cached object and compare it with the squared blade
 * radius from GameParameters. GetBladeIcon and Fire read fields that Initialize fills, so one
 * Activate(true) or Initialize call must come before them.
 */
using UnityEngine;

/// <summary>
/// Class handling the blade, its activation and firing.
/// </summary>
public class BladeLauncher {
	
	/// <summary>
	/// Written only by Activate; it is separate from m_IsEnable, which only Initialize and Enable
	/// write.
	/// </summary>
	private bool			m_IsActivated = false;
	/// <summary>
	/// Lets Activate(true) run the scene search once; calling Initialize directly rebuilds the
	/// arrays each time.
	/// </summary>
	private bool			m_Initialized = false;
	private bool			m_IsEnable;

	private Transform       m_Player;
	private Transform []	m_VisionObjects;
	private Transform []	m_ElectricalObjects;
	
	private Grid			m_Grid;
	
	/// <summary>Test whether the blade is activated</summary>
	public bool IsActivated()
	{
		return m_IsActivated;
	}
	
	/// <summary>Activate or desactivte the blade</summary>
	public void Activate(bool activation)
	{
		// Deactivating never initializes, so a launcher that has only been deactivated still has
		// null references.
		if (activation == true && !m_Initialized)
			Initialize();
		m_IsActivated = activation;
	}
	
	/// <summary>Initialize the launcher by retrieving all scientists</summary>
	public void Initialize()
	{
		m_Initialized = true;
		m_IsEnable = true;
		// Needs a scene object named Perso carrying a MovingObject; its grid is reused for
		// line-of-sight tests.
		m_Player = GameObject.Find("Perso").transform;
		m_Grid = m_Player.GetComponent<MovingObject>().m_Grid;
		VisionCone [] cones = (VisionCone[])Object.FindObjectsOfType(typeof(VisionCone));
		PhotocopierPNJInteraction [] photocopiers = (PhotocopierPNJInteraction[])Object.FindObjectsOfType(typeof(PhotocopierPNJInteraction));
		ElectricalPanelInteraction [] panels = (ElectricalPanelInteraction[])Object.FindObjectsOfType(typeof(ElectricalPanelInteraction));
        ComputerPNJInteraction[] computers = (ComputerPNJInteraction[])Object.FindObjectsOfType(typeof(ComputerPNJInteraction));

        m_VisionObjects = new Transform[cones.Length];
        int index = 0;
        foreach (VisionCone cone in cones)
            m_VisionObjects[index++] = cone.transform;

        // Sized to the sum of the three counts; index carries on through the three loops, filling
        // photocopiers, then panels, then computers.
        m_ElectricalObjects = new Transform[photocopiers.Length + panels.Length + computers.Length];
        index = 0;
        foreach (PhotocopierPNJInteraction photocopier in photocopiers)
            m_ElectricalObjects[index++] = photocopier.transform;
        foreach (ElectricalPanelInteraction panel in panels)
            m_ElectricalObjects[index++] = panel.transform;
        foreach (ComputerPNJInteraction computer in computers)
            m_ElectricalObjects[index++] = computer.transform;
	}
	
	/// <summary>Returns the spritename of the corresponding activation state </summary>
	public string GetBladeIcon()
	{
		Vector3 position = m_Player.position;
		position.z = 0;
		foreach (Transform obj in m_VisionObjects)
		{
            // Cyborg scientists are skipped, so only other vision-cone holders in range with a
            // clear line of sight turn the icon off.
            if (obj.GetComponent<CyborgScientist>())
                continue;

			Vector3 objPosition = obj.position;
			objPosition.z = 0;
			// Squared lengths avoid a square root: with radius 3 the limit is 9, so an object 2
			// across and 2 up (8) is in range.
			if ((objPosition - position).sqrMagnitude <= GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius
			    && !m_Grid.CheckOcclusion(position, objPosition))
				return "Inv_Blade_Off";
		}

		return "Inv_Blade_On";
	}

	/// <summary>Fire the blade!</summary>
	public void Fire()
	{
		Vector3 position = m_Player.position;
		position.z = 0;
		foreach (Transform obj in m_VisionObjects)
		{
            CyborgScientist scientist = obj.GetComponent<CyborgScientist>();
            // Only living cyborg scientists can be killed; other vision-cone holders are ignored.
            if (scientist == null || scientist.IsKilled())
                continue;

			Vector3 objPosition = obj.position;
			objPosition.z = 0;
			
			float sqrMagnitude = (objPosition - position).sqrMagnitude;
			if (sqrMagnitude <= GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius
			    && !m_Grid.CheckOcclusion(position, objPosition))
			{
				scientist.Kill();
			}
		}

		foreach (Transform elObject in m_ElectricalObjects)
		{
			// Uses the renderer bounds center rather than the transform position, and no occlusion
			// test follows, so objects behind walls within the radius are still triggered.
			Vector3 objPosition = elObject.renderer.bounds.center;
			objPosition.z = 0;
			float sqrMagnitude = (objPosition - position).sqrMagnitude;
			
			if (sqrMagnitude <= GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius)
			{
				InteractionBase interaction = elObject.GetComponent<InteractionBase>();
				interaction.Activate(true, true);
			}
		}

        // Runs after both loops, whether or not anything was hit.
        m_Player.GetComponent<MovingObject>().PlayBladeAnimation();
	}

	public void Enable(bool enable)
	{
		m_IsEnable = enable;
	}

	public bool IsEnable()
	{
		return m_IsEnable;
	}
}
