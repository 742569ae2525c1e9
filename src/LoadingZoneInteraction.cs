using UnityEngine;

// Cette classe gère les intéractions de zones de chargement
public class LoadingZoneInteraction : InteractionBase, IStateObject
{
    /// <summary>
    /// Non-null while the player is hidden inside the loader; HasPlayerInside reports exactly this.
    /// </summary>
    private MovingObject m_Player;

    // Start is called when the object is created for the first time
    public override void Start()
    {
        base.Start();
        SaveInitialState();

        // Disabled so Update never runs; the loader reacts only to the OnEnter, OnStay and OnExit
        // calls from InteractiveObject.
        enabled = false;
    }
	// Update is called once per frame
    public override void Update()
    {

    }


    //! On Activate
    public override void Activate(bool playerActivation, bool bladeActivation = false) 
    {
        // Stoper le joueur
        m_Player.Stop();

        // Désactive le moving ability du joueur
        m_Player.DisableMovingAbility();

        // Move the player into the loader
        m_Player.transform.position = transform.position + new Vector3(35.0f, 27.0f, 0.0f);


        // Activate dereferences m_Player throughout, so OnEnter or OnStay must have set it first.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
        Item item = m_Player.GetComponent<Item>();
        item.ChangeHeight(0);

        m_Player.SetHiddenMode(MovingObject.HiddenMode.LoadingZone);
    }

    //! On Deactivate
    public override void DeActivate(bool playerActivation) 
    {

    }

    //! Get the interactive point in screen coordinates
    public override Vector2 GetActualInteractivePoint()
    {
        InteractiveObject interactive = gameObject.GetComponent<InteractiveObject>();
        if(interactive != null)
            return interactive.GetInteractivePoint();
        else
            return transform.position;
    }

    //! Activate the loader when the hidden player enters
    public override void OnEnter(MovingObject obj)
    {
        // Ne la declenche que pour le joueur, ne la declenche pas si elle est déja active
        if (obj.name != "Perso" || m_IsActive)
            return;

        if (obj.IsHiddenInBox())
        {
            m_IsActive = true;
            m_Player = obj;

            Activate(true);
        }
    }

    //! Reset the active state when the player exits
    public override void OnExit(MovingObject obj)
    {
        // Clears only the active flag. m_Player stays set until OnStay sees the player leave the
        // box, RemovePlayer, or a reset.
        if (obj.name != "Perso" || !m_IsActive)
                return;

        m_IsActive = false;
    }

    // Si on reste dans l'aire et que l'on ne cache pas, on se débloque
    public override void OnStay(MovingObject obj)
    {
        if (obj.name != "Perso")
            return;

        // Si on rentre de nouveau dans la boite, on peut commencer l'interaction
        if (m_Player == null && obj.IsHiddenInBox())
        {
            m_IsActive = true;
            m_Player = obj;
            Activate(true);
        }
            // Si on sort de la boite, on débloque le droit de mouvement
        else if (m_Player != null && !obj.IsHiddenInBox())
        {
            // Leaving the box restores movement and clears m_Player so the next hide triggers
            // again.
            m_IsActive = false;
            m_Player.EnableMovingAbility();
            m_Player = null;
        }
    }

    //! Check if the player is inside the loader
    public bool HasPlayerInside()
    {
        return (m_Player != null);
    }

    //! Remove player from loader
    public void RemovePlayer()
    {
        m_Player = null;
    }

    // Save the initial state of the object
    public void SaveInitialState()
    {
        DynamicSave save = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        save.AddStateObject(this);
    }
    // Save the state of the interaction
    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        // Nothing really important to save
    }

    // Reset the state of the object to the initial state
    public void ResetToInitialState()
    {
        // Both resets are identical because SaveState stores nothing.
        m_Player = null;
        m_IsActive = false;
        OnEnableInteractions();
    }

    // Resets the state of the object to the previous saved state
    public void ResetToPreviousState()
    {
        m_Player = null;
        m_IsActive = false;
        OnEnableInteractions();
    }
}
