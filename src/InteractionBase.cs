/*
 * Base class for trigger-driven interactions. Subclasses override the virtual hooks. The enable
 * and disable notifications switch m_IsEnabled, which subclass guards check. A subclass that
 * overrides Start must call base.Start to keep these subscriptions.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/InteractionBase")]
public class InteractionBase : MonoBehaviour
{
    public DistributorInteraction m_Distributor;

    public Vector2 m_IconPosition = new Vector2(16.0f, 32.0f);

    /// <summary>
    /// m_IsActive marks an armed or running interaction. m_IsEnabled lets the interaction respond
    /// at all.
    /// </summary>
    protected bool m_IsActive = false;
    protected bool m_IsEnabled = true;

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {        
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisableInteractions");
    }

    public virtual void Update()
    {
    }

    public virtual void Activate(bool playerActivation, bool bladeActivation = false)
    {
    }
    
    public virtual void DeActivate(bool playerActivation)
    {
    }

    public virtual Vector2 GetActualInteractivePoint()
    {
        return new Vector2();
    }

    public virtual bool IsInteractiveWithPNJ()
    {
        return false;
    }

    public virtual void OnEnter(MovingObject obj)
    {
    }

    public virtual void OnExit(MovingObject obj)
    {
    }

    public virtual void OnStay(MovingObject obj)
    {
    }

    public virtual bool IsActivable()
    {
        return m_IsEnabled;
    }

    public void ForceEnable(bool enabled)
    {
        m_IsEnabled = enabled;
    }

    protected void OnEnableInteractions()
    {
        // With a distributor set, interactions come back only after it has been pushed at least
        // twice. A count of 1 leaves them disabled.
        if (m_Distributor == null || m_Distributor.GetPushCount() >= 2)
        {
            m_IsEnabled = true;
        }
    }

    protected void OnDisableInteractions()
    {
        MovingObject player = GameObject.Find("Perso").GetComponent<MovingObject>();
        // OnExit runs while m_IsEnabled is still true, so its guards pass and subclasses withdraw
        // icons and item offers before being disabled.
        OnExit(player);
        m_IsEnabled = false;
    }
}
