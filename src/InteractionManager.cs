/*
 * Turns mouse clicks and the interaction key into actions on interactive objects, acting as a
 * listener that the input scheduler polls. Other components fill its two collider lists through
 * AddIconCollider and AddInteractionCollider. ProcessInput raycasts a click against both lists, or
 * on the interaction key picks the active icon nearest the player. An icon then activates or
 * deactivates the interaction on its parent, while a hit only on an interaction collider walks the
 * player there over the floor grid. ProcessInput returns false after it acts on the input and true
 * when it does nothing with it.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/InteractionManager")]
public class InteractionManager : MonoBehaviour, IInputListener
{
    // Input Scheduler
    public InputScheduler m_InputScheduler;
    public GameManager m_GameManager;
    public MovingObject m_Player;

    // Contains the different icons in the area
    private List<Collider> m_IconColliders = new List<Collider>();
    private List<Collider> m_InteractionColliders = new List<Collider>();

    // Use this for initialization
    void Start()
    {
        if(m_InputScheduler == null)
            m_InputScheduler = (InputScheduler)FindObjectOfType(typeof(InputScheduler));
        if(m_GameManager == null)
            m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));

        // Needs a scene object named Perso that carries a MovingObject; otherwise Find yields null
        // and GetComponent throws.
        if(m_Player == null)
            m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();

        // Registers itself at the Input Scheduler 
        Register();
    }

    // Update is called once per frame
    void Update()
    {
    }


    #region IInputListener methods

    public int GetPriority()
    {
        return (int)InputScheduler.InputPriority.InteractionManagerPriority;
    }

    public void Register()
    {
        m_InputScheduler.RegisterListener(this);
    }

    public bool ProcessInput()
    {

        // During a cutscene all input is left untouched and reported as not handled.
        if (m_GameManager.IsInCutscene())
        {
            return true;
        }

        Collider doubleClickedIcon = null;
        Collider doubleClickedInteraction = null;
        if (InputWrapper.Wrapper.GetMouseClic())
        {
            Ray ray = Camera.main.ScreenPointToRay(InputWrapper.Wrapper.GetMousePosition());
            RaycastHit hitInfo;
            // Each hit overwrites the earlier one, so the last hit collider in list order wins,
            // not the nearest one along the ray.
            foreach (Collider col in m_InteractionColliders)
            {
                bool hit = col.Raycast(ray, out hitInfo, 1000.0f);
                if (hit)
                {
                    doubleClickedInteraction = col;
                }
            }
            foreach (Collider col in m_IconColliders)
            {
                bool hit = col.Raycast(ray, out hitInfo, 1000.0f);
                if (hit)
                {
                    doubleClickedIcon = col;
                }
            }
        }
        // Among active icons, keeps the one with the smallest squared distance to the player; an
        // icon clicked this frame is only the starting candidate. Distances 3 and 5 compare as 9
        // and 25, so the order is the same as with true distances.
        if (InputWrapper.Wrapper.GetInteractionKeyDown() && !m_GameManager.IsPaused())
        {
            foreach (Collider col in m_IconColliders)
            {
                if (!col.gameObject.activeInHierarchy)
                    continue;

                if (doubleClickedIcon == null)
                {
                    doubleClickedIcon = col;
                }
                else if ((col.transform.position - m_Player.transform.position).sqrMagnitude < (doubleClickedIcon.transform.position - m_Player.transform.position).sqrMagnitude)
                {
                    doubleClickedIcon = col;
                }
            }
        }

        // If we have doubleclicked on an icon collider then activate on the parent
        if (doubleClickedIcon != null)
        {
            IconAction iconAction = doubleClickedIcon.GetComponent<IconAction>();
            // The icon's layer chooses activate or deactivate; an icon already clicked or on
            // another layer falls through to return true, and the interaction collider is then not
            // tried.
            if (!iconAction.IsClicked() && doubleClickedIcon.gameObject.layer == LayerMask.NameToLayer("InteractionActivateIcon"))
            {
                // Prefers an InteractionBase on the icon's parent and falls back to a
                // MonologTrigger; here the notification is posted before acting.
                InteractionBase interaction = iconAction.GetParent().GetComponent<InteractionBase>();
                if (interaction != null)
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");
                    interaction.Activate(true);
                }
                else
                {
                    MonologTrigger monologTrigger = iconAction.GetParent().GetComponent<MonologTrigger>();
                    if (monologTrigger)
                    {
                        NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");
                        monologTrigger.DisplayDialog();
                    }
                }
                return false;
            }
            else if (!iconAction.IsClicked() && doubleClickedIcon.gameObject.layer == LayerMask.NameToLayer("InteractionDeActivateIcon"))
            {
                InteractionBase interaction = iconAction.GetParent().GetComponent<InteractionBase>();
                interaction.DeActivate(true);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnInteractionTriggered");
                return false;
            }
        }
        // Else if we have doubleclicked on an interaction object, move the player on the nearest collider otherwise
        else if (doubleClickedInteraction != null)
        {
            // Expects the collider's parent to carry the InteractiveObject.
            InteractiveObject inter = doubleClickedInteraction.transform.parent.GetComponent<InteractiveObject>();
            if (MovePlayerToObject(inter))
            {
                return false;
            }
        }

        return true;
    }
    #endregion

    public void AddIconCollider(Collider col)
    {
        m_IconColliders.Add(col);
    }
    public void AddInteractionCollider(Collider col)
    {
        m_InteractionColliders.Add(col);
    }

    /// <summary>
    /// Gives up when the object is not activable or is on another floor than the player. Otherwise
    /// it picks the nearest free grid cross to the object's activation point and finds a path from
    /// the player's cell. It appends the exact point in grid units, so with a cell size of 16 a
    /// point at (48, 32) appends (3, 2). It then optimizes the path, shows the cursor with z set to
    /// 0, and moves the player.
    /// </summary>
    private bool MovePlayerToObject(InteractiveObject inter)
    {
        if (!inter.IsActivable())
            return false;

        if (inter.m_Floor != m_Player.m_CurrentFloor)
            return false;

        Vector3 position = inter.transform.position + inter.m_InteractivePosition;
        Grid grid = inter.m_Floor.GetComponentInChildren<Grid>();
        Vector2 destination;
        if (grid.SelectNearestFreeCross(position, out destination))
        {
            GridPath path = grid.ComputePathFinding(grid.WorldToGrid(m_Player.transform.position), destination);
            if (path != null)
            {
                path.Add(position / Grid.CELL_SIZE);
                path.Optimize(grid);
                grid.ShowCursor(new Vector3(position.x, position.y, 0));
                m_Player.Move(path);
                return true;
            }
        }
        return false;
    }

}
