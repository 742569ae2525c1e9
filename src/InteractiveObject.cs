using UnityEngine;
using System.Collections.Generic;

// Classe permettant de gérer toutes les actions reliées à un objet interactif
[AddComponentMenu("Scripts/Interaction/InteractiveObject")]
public class InteractiveObject : MonoBehaviour
{
    // The editor set height correction for objects which doesn't match their floor, but that we still want to keep on the same depth level
    public int m_CorrectedHeight;

    // Objet du type interactif
    public GameObject m_InteractiveCollider;

    // Le point d'activation de l'objet relativement au sprite
    public Vector3 m_InteractivePosition;

    // The interaction manager
    public InteractionManager m_InteractionManager;

    // Etage dont fait partie le sprite
    public Floor m_Floor;

    // Item associated
    public Item m_Item;

    // Position interactive en coordonnée de l'écran
    private Vector2 m_InteractivePoint;

    // Champ d'interaction en coordonnées de l'écran
    private bool m_HasInteractiveZone;
    /// <summary>
    /// World-space bounds, meaningful only when m_HasInteractiveZone is set. Update treats them as
    /// min &lt;= max on both axes.
    /// </summary>
    private Vector2 m_InteractiveZoneMin;
    private Vector2 m_InteractiveZoneMax;

    // Objet d'interaction
    private InteractionBase m_Interaction;

    // Player
    private MovingObject m_Player;

    // Moving objects list
    private List<MovingObject> m_MovingObjects;
    /// <summary>
    /// Lets each object get OnEnter once, then OnStay every frame it remains, then OnExit once.
    /// </summary>
    private List<MovingObject> m_ObjectsInside = new List<MovingObject>(); // Objets à l'intérieur

    // Use this for initialization
    void Awake()
    {
        if (m_InteractionManager == null)
        {
            m_InteractionManager = (InteractionManager)FindObjectOfType(typeof(InteractionManager));
        }

        // The floor is looked up on the grandparent, then the great-grandparent. Without a floor,
        // ProcessInteractionInfos is skipped, so m_Interaction stays null, Update does nothing and
        // no collider is registered.
        if(m_Floor == null && transform.parent != null && transform.parent.parent != null)
            m_Floor = transform.parent.parent.GetComponent<Floor>();

        if (m_Floor == null && transform.parent != null && transform.parent.parent != null && transform.parent.parent.parent != null)
            m_Floor = transform.parent.parent.parent.GetComponent<Floor>();

        if (m_Item == null)
        {
            m_Item = GetComponent<Item>();
        }

        // Recuperer l'offset unique du sprite définie dans la bounding box (on assume toujours un seul sprite)
        if (m_Floor != null)
            ProcessInteractionInfos();

        // Requires a GameObject named "Perso" in the scene.
        m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
    }

    void OnLevelWasLoaded(int level)
    {
       
    }
    // Use this for initialization
    void Start()
    {
        // Start runs after every Awake, so m_Interaction is already set here when a floor was
        // found.
        if (m_Interaction != null)
        {
            // Ajouter la position de l'objet à celle du point d'interaction pour calculer la position en monde des points d'interaction
            m_InteractivePoint = m_Interaction.GetActualInteractivePoint();
        }
        else
        {
            Debug.Log("Interaction Null " + name);
        }

        // Collect the moving objects in the scene
        m_MovingObjects = new List<MovingObject>((MovingObject[])FindObjectsOfType(typeof(MovingObject)));

        // Registered after the initial list is built, so objects created later are appended by the
        // handlers.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnMovingObjectCreated");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnMovingObjectRemoved");
    }

    // Update is called once per frame
    void Update()
    {
        // Safety condition, since the m_Interaction will be null very often
        if (m_Interaction == null)
            return;

        if(m_HasInteractiveZone)
        {
            for (int i = 0; i < m_MovingObjects.Count; ++i)
            {
                if (m_MovingObjects[i].m_CurrentFloor != m_Floor)
                    continue;

                // Check if the object is part of the interaction
                if (m_MovingObjects[i] != m_Player && !m_Interaction.IsInteractiveWithPNJ())
                    continue;

                if (m_ObjectsInside.Contains(m_MovingObjects[i]))
                {
                    // Exit uses strict tests and entry uses inclusive ones, so a position exactly
                    // on the border counts as inside.
                    if (m_MovingObjects[i].transform.position.x < m_InteractiveZoneMin.x ||
                        m_MovingObjects[i].transform.position.x > m_InteractiveZoneMax.x ||
                        m_MovingObjects[i].transform.position.y < m_InteractiveZoneMin.y ||
                        m_MovingObjects[i].transform.position.y > m_InteractiveZoneMax.y)
                    {
                        m_ObjectsInside.Remove(m_MovingObjects[i]);

                        if (m_Interaction)
                            m_Interaction.OnExit(m_MovingObjects[i]);
                    }
                    else if (m_Interaction)
                    {
                        m_Interaction.OnStay(m_MovingObjects[i]);
                    }
                }
                else if (m_MovingObjects[i].transform.position.x >= m_InteractiveZoneMin.x &&
                      m_MovingObjects[i].transform.position.x <= m_InteractiveZoneMax.x &&
                      m_MovingObjects[i].transform.position.y >= m_InteractiveZoneMin.y &&
                      m_MovingObjects[i].transform.position.y <= m_InteractiveZoneMax.y)
                {
                    // Ajouter à la liste
                    m_ObjectsInside.Add(m_MovingObjects[i]);
                    if (m_Interaction)
                        m_Interaction.OnEnter(m_MovingObjects[i]);
                }
            }
        }
    }

    // Retourne la position à laquelle il faut se déplacer pour intéragir avec l'obet
    public Vector2 GetInteractivePoint()
    {
        return m_InteractivePoint;
    }

    //! Try to activate
    public void Activate(bool playerActivation)
    {
        if(m_Interaction != null)
        {
            m_Interaction.Activate(playerActivation);
        }
    }

    //! Deactivate
    public void DeActivate(bool playerActivation)
    {
        if(m_Interaction != null)
        {
            m_Interaction.DeActivate(playerActivation);
        }
    }

    //! On move signal
    public void Move(Vector3 offset)
    {
        // Shifts only the zone; m_InteractivePoint is left where it was, unlike in MoveTo.
        m_InteractiveZoneMin += (Vector2)offset;
        m_InteractiveZoneMax += (Vector2)offset;
    }

    public bool IsActivable()
    {
        if (m_Interaction != null)
        {
            return m_Interaction.IsActivable();
        }

        return false;
    }

    // Process the sprite's anchor given the world position
    public void ProcessInteractionInfos()
    {
        tk2dSprite sprite = GetComponent<tk2dSprite>();

        // Requires a tk2dSprite on this object. The definition's points are relative to the
        // sprite.
        tk2dSpriteDefinition def = sprite.collection.spriteDefinitions[sprite.spriteId];
        m_InteractivePoint = def.interactivePoint;

        // Horizontal flip
        if (m_Item != null && m_Item.m_HorizontalFlip)
            m_InteractivePoint = m_Item.HorizontalFlipPoint(m_InteractivePoint);
        if (m_Item != null && m_Item.m_VerticalFlip)
            m_InteractivePoint = m_Item.VerticalFlipPoint(m_InteractivePoint);

        // The offset is made world-space only after flipping, because the flips work on
        // sprite-relative points. Example: point (10, -5) at position (100, 200) gives (110, 195).
        m_InteractivePoint += (Vector2)transform.position;

        if (def.interactiveZoneType == tk2dSpriteDefinition.InteractiveZoneType.Set)
        {
            m_HasInteractiveZone = true;
            m_InteractiveZoneMin = def.interactiveZoneMin;
            m_InteractiveZoneMax = def.interactiveZoneMax;

            // Horizontal flip
            if (m_Item != null && m_Item.m_HorizontalFlip)
            {
                m_InteractiveZoneMin = m_Item.HorizontalFlipPoint(m_InteractiveZoneMin);
                m_InteractiveZoneMax = m_Item.HorizontalFlipPoint(m_InteractiveZoneMax);

                // Swap the values because the flip might flip the values
                float tmp = m_InteractiveZoneMin.x;
                m_InteractiveZoneMin.x = m_InteractiveZoneMax.x;
                m_InteractiveZoneMax.x = tmp;
            }
            if (m_Item != null && m_Item.m_VerticalFlip)
            {
                m_InteractiveZoneMin = m_Item.VerticalFlipPoint(m_InteractiveZoneMin);
                m_InteractiveZoneMax = m_Item.VerticalFlipPoint(m_InteractiveZoneMax);

                // Swap the values because the flip might flip the values
                float tmp = m_InteractiveZoneMin.y;
                m_InteractiveZoneMin.y = m_InteractiveZoneMax.y;
                m_InteractiveZoneMax.y = tmp;
            }

            m_InteractiveZoneMin += (Vector2)transform.position;
            m_InteractiveZoneMax += (Vector2)transform.position;
        }

        // Only assigned here, so an object whose floor was not found keeps a null interaction.
        m_Interaction = GetComponent<InteractionBase>();

        if (m_InteractiveCollider != null)
        {
            if (m_InteractiveCollider.collider != null)
            {
                // Registers the collider so InteractionManager can raycast clicks against it.
                m_InteractionManager.AddInteractionCollider(m_InteractiveCollider.collider);
            }
            else
            {
                Debug.LogWarning("No interactive collider on " + name);
            }
        }
    }

    public void MoveTo(Vector3 pos)
    {
        // Example: moving from (100, 50) to (120, 40) gives a difference of (-20, 10), and
        // subtracting it shifts the zone and point by (+20, -10).
        Vector3 difference = transform.position - pos;

        m_InteractiveZoneMin -= (Vector2)difference;
        m_InteractiveZoneMax -= (Vector2)difference;
        m_InteractivePoint -= (Vector2)difference;
        transform.position = pos;
        Item item = GetComponent<Item>();
        // Requires an Item component on this object.
        item.ChangeHeight(0);
    }

    private void OnMovingObjectCreated(NotificationCenter.Notification notif)
    {
        // The notification data must hold a MovingObject under "object". It is added without a
        // duplicate check.
        MovingObject obj = (MovingObject)notif.data["object"];
        m_MovingObjects.Add(obj);
    }
    private void OnMovingObjectRemoved(NotificationCenter.Notification notif)
    {
        MovingObject obj = (MovingObject)notif.data["object"];
        if (m_MovingObjects.Contains(obj))
        {
            m_MovingObjects.Remove(obj);
        }
    }
}
