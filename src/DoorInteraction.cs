/*
 * Runs a door that opens while moving objects cross it and closes when the last one leaves.
 * Objects whose name contains "Cursor" are ignored. Opening hides this renderer, shows the
 * opened-door object and disables occluders, and closing reverses this. Non-player characters may
 * use it as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/DoorInteraction")]
public class DoorInteraction : InteractionBase, IStateObject
{
    public GameObject m_OpenedDoor;
    public Item m_Item;
    /// <summary>
    /// Objects judged to be crossing the door. Its count drives opening at 1 and closing at 0.
    /// </summary>
    public List<MovingObject> m_MovingObjects = new List<MovingObject>();

    public override void Start()
    {
        if (m_Item == null)
        {
            this.m_Item = base.gameObject.GetComponent<Item>();
        }
        if (this.m_OpenedDoor != null)
        {
            // The opened variant starts hidden and its collider stays off.
            this.m_OpenedDoor.SetActive(false);
            this.m_OpenedDoor.GetComponent<Item>().ActivateCollider(false);
        }
        this.SaveInitialState();
        base.enabled = false;
    }

    public override void Update()
    {
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // The sound plays only on a real state change, so repeated Activate calls while open stay
        // silent.
        if (!this.m_OpenedDoor.activeInHierarchy)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_DOOR_OPEN, false);
        }
        base.renderer.enabled = false;
        this.m_OpenedDoor.SetActive(true);
        if (this.m_Item)
        {
            this.m_Item.ActivateOccluders(false);
        }
    }

    public override void DeActivate(bool playerActivation)
    {
        if (this.m_OpenedDoor.activeInHierarchy)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_DOOR_CLOSE, false);
        }
        base.renderer.enabled = true;
        this.m_OpenedDoor.SetActive(false);
        if (this.m_Item)
        {
            this.m_Item.ActivateOccluders(true);
        }
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return base.transform.position;
    }

    public override bool IsInteractiveWithPNJ()
    {
        return true;
    }

    public override void OnEnter(MovingObject obj)
    {
        if (!obj.name.Contains("Cursor"))
        {
            Vector2 direction = obj.GetDirection();
            // An object counts as crossing when its next step reaches or passes the door's y line.
            // For example, with the door at y 5, an object at y 4 moving +1.5 gives distances 1
            // and -0.5 and is added, while one moving +0.5 gives 1 and 0.5 and is not.
            float distance = base.transform.position.y - obj.transform.position.y;
            float nextDistance = base.transform.position.y - (obj.transform.position.y + direction.y);
            if (((distance >= 0f) && (nextDistance <= 0f)) || ((distance <= 0f) && (nextDistance >= 0f)))
            {
                this.m_MovingObjects.Add(obj);
            }
            // This is checked even when nothing was added just now. Activate re-shows the open
            // door without replaying the sound.
            if (this.m_MovingObjects.Count == 1)
            {
                this.Activate(true, false);
            }
        }
    }

    public override void OnExit(MovingObject obj)
    {
        if (!obj.name.Contains("Cursor"))
        {
            if (this.m_MovingObjects.Contains(obj))
            {
                this.m_MovingObjects.Remove(obj);
            }
            // The door closes only once no tracked object remains.
            if (this.m_MovingObjects.Count == 0)
            {
                this.DeActivate(true);
            }
        }
    }

    public override void OnStay(MovingObject obj)
    {
        // Already tracked objects are skipped, so an object that was not crossing on entry can
        // still be picked up while it stays in the trigger.
        if (!((obj.name.Contains("Cursor") || this.m_MovingObjects.Contains(obj))))
        {
            Vector2 direction = obj.GetDirection();
            float distance = base.transform.position.y - obj.transform.position.y;
            float nextDistance = base.transform.position.y - (obj.transform.position.y + direction.y);
            if (((distance >= 0f) && (nextDistance <= 0f)) || ((distance <= 0f) && (nextDistance >= 0f)))
            {
                this.m_MovingObjects.Add(obj);
            }
            if (this.m_MovingObjects.Count == 1)
            {
                this.Activate(true, false);
            }
        }
    }

    public void SaveInitialState()
    {
        DynamicSave save = (DynamicSave) UnityEngine.Object.FindObjectOfType(typeof(DynamicSave));
        save.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
    }

    public void ResetToInitialState()
    {
        base.renderer.enabled = true;
        this.m_OpenedDoor.SetActive(false);
        if (this.m_Item)
        {
            this.m_Item.ActivateOccluders(true);
        }
        // Both resets also forget tracked objects, so the door starts closed with an empty list.
        this.m_MovingObjects.Clear();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        base.renderer.enabled = true;
        this.m_OpenedDoor.SetActive(false);
        if (this.m_Item)
        {
            this.m_Item.ActivateOccluders(true);
        }
        this.m_MovingObjects.Clear();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }
}
