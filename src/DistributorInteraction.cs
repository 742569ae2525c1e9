/*
 * Runs a pushable distributor that the player shoves one grid cell at a time from either side. The
 * number of pushes from each side is capped. Trigger callbacks pick the side from the player's x
 * and offer the action icon. Activate updates the push counters, posts opened-value notifications,
 * and toggles a hidden interaction once the net push count reaches 2. The player's push motion is
 * followed by the "OnPushFinished" notification, which plays the push animation and hit effect.
 * OnDistributorPushed then moves the item and its grid zones by one cell. Initial and checkpoint
 * states store the position and counters, and a reset moves everything back by the position
 * difference.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/DistributorInteraction")]
public class DistributorInteraction : InteractionBase, IStateObject
{
    /// <summary>
    /// Largest net number of pushes allowed while the player stands left of the object. OnEnter and
    /// OnStay compare m_PushLeftCount against it.
    /// </summary>
    public int m_LeftToRight = 1;
    /// <summary>
    /// The same cap for the right side, checked against m_PushRightCount.
    /// </summary>
    public int m_RightToLeft = 1;
    /// <summary>
    /// This interaction is enabled only while the net push count is 2 or more. Start gives it a
    /// back-reference to this distributor.
    /// </summary>
    public InteractionBase m_InteractionHided;
    /// <summary>
    /// Posted as "value" in opened-value notifications. Posting happens only when this value is
    /// negative.
    /// </summary>
    public int m_AreaValue;
    /// <summary>
    /// The two counters always move in opposite directions, so from zero they stay negatives of
    /// each other. Left = net pushes made from the left side, i.e. net cells moved right.
    /// </summary>
    private int m_PushLeftCount;
    private int m_PushRightCount;
    public Grid m_Grid;
    public Item m_Item;
    public InteractiveObject m_InteractiveObject;
    public IconLoader m_IconLoader;
    public DynamicSave m_DynamicSave;
    /// <summary>
    /// Side chosen by the last OnEnter or OnStay. It decides the push direction, the animation and
    /// which hit effect plays.
    /// </summary>
    private bool m_LeftSide = true;
    private IconAction m_ActivateInteractionIcon;
    private tk2dAnimatedSprite m_LeftHit;
    private tk2dAnimatedSprite m_RightHit;
    private MovingObject m_Player;
    /// <summary>
    /// True from Activate until OnDistributorPushed. While it is set, the object cannot be
    /// activated and no icon is offered.
    /// </summary>
    private bool m_Pushing;
    private State m_InitialState;
    private State m_PreviousState;

    public override void Start()
    {
        base.Start();
        if (m_Grid == null)
        {
            // The grid is searched for under the great-grandparent, so the prefab must sit three
            // levels below a node that contains the Grid.
            this.m_Grid = base.transform.parent.parent.parent.GetComponentInChildren<Grid>();
        }
        if (m_IconLoader == null)
        {
            this.m_IconLoader = (IconLoader) UnityEngine.Object.FindObjectOfType(typeof (IconLoader));
        }
        if (m_DynamicSave == null)
        {
            this.m_DynamicSave = (DynamicSave) UnityEngine.Object.FindObjectOfType(typeof (DynamicSave));
        }
        this.m_ActivateInteractionIcon = this.m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        this.m_ActivateInteractionIcon.Initialize(base.gameObject, this.m_IconPosition);
        // Both hit effects are siblings under the parent and are looked up by name. They stay
        // hidden until OnPushFinished.
        this.m_LeftHit = base.transform.parent.FindChild("Fx_Left").GetComponent<tk2dAnimatedSprite>();
        this.m_RightHit = base.transform.parent.FindChild("Fx_Right").GetComponent<tk2dAnimatedSprite>();
        this.m_LeftHit.gameObject.SetActive(false);
        this.m_RightHit.gameObject.SetActive(false);
        if (this.m_InteractionHided != null)
        {
            this.m_InteractionHided.m_Distributor = this;
            this.m_InteractionHided.ForceEnable(false);
        }
        // Registers for the notification sent when the player's push motion ends. OnPushFinished
        // reacts only while m_Pushing is set.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnPushFinished");
        this.SaveInitialState();
        base.enabled = false;
    }

    public override void Update()
    {
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Example with m_LeftToRight = 2. The first push from the left gives 1/-1, the second
        // gives 2/-2, and GetPushCount then returns 2. A later push from the right gives 1/-1
        // again.
        if (this.m_LeftSide)
        {
            this.m_PushLeftCount++;
            this.m_PushRightCount--;
        }
        else
        {
            this.m_PushRightCount++;
            this.m_PushLeftCount--;
        }
        Hashtable notif = new Hashtable();
        // Exactly 2 posts "OnAddOpenedValue". Any other count posts "OnRemoveOpenedValue". Both
        // posts require a negative area value.
        if (this.GetPushCount() == 2)
        {
            if (this.m_AreaValue < 0)
            {
                notif.Add("value", this.m_AreaValue);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnAddOpenedValue", notif);
            }
        }
        else if (this.m_AreaValue < 0)
        {
            notif.Add("value", this.m_AreaValue);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveOpenedValue", notif);
        }
        if (this.m_InteractionHided != null)
        {
            // The hidden interaction's availability is recomputed after every push, so pushing
            // back below 2 disables it again.
            if (this.GetPushCount() >= 2)
            {
                this.m_InteractionHided.ForceEnable(true);
            }
            else
            {
                this.m_InteractionHided.ForceEnable(false);
            }
        }
        this.m_Pushing = true;
        // Starts the player's push motion toward the object. The flag set just before blocks new
        // triggers until OnDistributorPushed.
        this.m_Player.Push(this.m_LeftSide);
        this.m_ActivateInteractionIcon.Click();
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
        // The notif table may be empty or may hold "value", depending on the branches above.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", notif);
    }

    public override void DeActivate(bool playerActivation)
    {
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return base.transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && (!this.m_IsActive && !this.m_Pushing))
        {
            this.m_Player = obj;
            // The player's x relative to the object chooses the side. If that side has reached its
            // cap, the method returns before any icon is offered.
            if (this.m_Player.transform.position.x < base.transform.position.x)
            {
                if (this.m_PushLeftCount >= this.m_LeftToRight)
                {
                    return;
                }
                this.m_LeftSide = true;
            }
            else
            {
                if (this.m_PushRightCount >= this.m_RightToLeft)
                {
                    return;
                }
                this.m_LeftSide = false;
            }
            this.m_IsActive = true;
            this.m_ActivateInteractionIcon.Activate();
        }
    }

    public override void OnExit(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && this.m_IsActive)
        {
            this.m_IsActive = false;
            this.m_ActivateInteractionIcon.DeActivate();
        }
    }

    public override void OnStay(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && (!this.m_IsActive && !this.m_Pushing))
        {
            this.m_Player = obj;
            if (this.m_Player.transform.position.x < base.transform.position.x)
            {
                if (this.m_PushLeftCount >= this.m_LeftToRight)
                {
                    return;
                }
                this.m_LeftSide = true;
            }
            else
            {
                if (this.m_PushRightCount >= this.m_RightToLeft)
                {
                    return;
                }
                this.m_LeftSide = false;
            }
            this.m_IsActive = true;
            this.m_ActivateInteractionIcon.Activate();
        }
    }

    public override bool IsActivable()
    {
        // Also refuses activation during a push in progress, which the trigger checks alone do not
        // cover.
        return (this.m_IsEnabled && !this.m_Pushing);
    }

    public int GetPushCount()
    {
        // Only the left counter is read. Because the counters are mirrored, this equals the
        // absolute right count.
        return Mathf.Abs(this.m_PushLeftCount);
    }

    private void OnPushFinished()
    {
        if (this.m_Pushing)
        {
            if (this.m_LeftSide)
            {
                // The player on the left pushes the object rightwards, so the left side plays
                // "Push_Right" and the left hit effect.
                base.animation.Play("Push_Right");
                this.m_LeftHit.gameObject.SetActive(true);
                this.m_LeftHit.Play();
                this.m_LeftHit.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.OnHitFinished);
            }
            else
            {
                base.animation.Play("Push_Left");
                this.m_RightHit.gameObject.SetActive(true);
                this.m_RightHit.Play();
                this.m_RightHit.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.OnHitFinished);
            }
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_DISTRIBUTOR, false);
        }
    }

    private void OnHitFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        // The finished effect is hidden again, and input that Activate disabled is re-enabled.
        sprite.gameObject.SetActive(false);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
    }

    private void OnDistributorPushed()
    {
        this.m_Player.EnableMovingAbility();
        this.m_Pushing = false;
        this.m_IsActive = false;
        base.animation.Stop();
        // Moves by exactly one Grid.CELL_SIZE: positive x when pushed from the left, negative when
        // pushed from the right.
        Vector3 push = new Vector3(Grid.CELL_SIZE, 0f, 0f);
        if (!this.m_LeftSide)
        {
            push.x = -Grid.CELL_SIZE;
        }
        this.Push(push);
    }

    private void Push(Vector3 push)
    {
        this.m_Item.transform.position += push;
        // This object's local offset goes back to zero, since the item and interactive object
        // carry the real displacement.
        base.transform.localPosition = Vector3.zero;
        this.m_InteractiveObject.Move(push);
        RaycastZone colliderZone = this.m_Item.GetColliderZone();
        RaycastZone occluderZone = this.m_Item.GetOccluderZone();
        // Zones are removed before moving and added back after, so the grid drops them from their
        // old cells and registers them at the new ones.
        this.m_Grid.RemoveColliderZone(colliderZone);
        this.m_Grid.RemoveOccluder(occluderZone);
        colliderZone.Move(push);
        occluderZone.Move(push);
        this.m_Grid.AddColliderZone(colliderZone);
        this.m_Grid.AddOccluder(occluderZone);
    }

    public void SaveInitialState()
    {
        this.m_DynamicSave.AddStateObject(this);
        this.m_InitialState = new State();
        // This world position is the reference for ResetToInitialState. Counters are implied to be
        // zero.
        this.m_InitialState.m_Position = base.transform.position;
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        if (this.m_PreviousState == null)
        {
            this.m_PreviousState = new State();
        }
        this.m_PreviousState.m_Position = base.transform.position;
        this.m_PreviousState.m_PushLeftCount = this.m_PushLeftCount;
        this.m_PreviousState.m_PushRightCount = this.m_PushRightCount;
    }

    public void ResetToInitialState()
    {
        this.m_PushLeftCount = 0;
        this.m_PushRightCount = 0;
        this.m_LeftHit.gameObject.SetActive(false);
        this.m_RightHit.gameObject.SetActive(false);
        this.m_Pushing = false;
        if (this.m_InteractionHided != null)
        {
            this.m_InteractionHided.ForceEnable(false);
        }
        // A reset is a single Push by the difference between the saved position and the current
        // one, which also moves the grid zones. For example, two pushes right give a push of -2
        // cells.
        Vector3 push = this.m_InitialState.m_Position - base.transform.position;
        this.Push(push);
        this.m_ActivateInteractionIcon.DeActivate();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        // ResetToPreviousState needs a prior SaveState, because m_PreviousState is created there.
        this.m_PushLeftCount = this.m_PreviousState.m_PushLeftCount;
        this.m_PushRightCount = this.m_PreviousState.m_PushRightCount;
        this.m_LeftHit.gameObject.SetActive(false);
        this.m_RightHit.gameObject.SetActive(false);
        this.m_Pushing = false;
        if (this.m_InteractionHided != null)
        {
            // Reapplies the same threshold rule as Activate to the restored counters.
            if (this.GetPushCount() >= 2)
            {
                this.m_InteractionHided.ForceEnable(true);
            }
            else
            {
                this.m_InteractionHided.ForceEnable(false);
            }
        }
        Vector3 push = this.m_PreviousState.m_Position - base.transform.position;
        this.Push(push);
        this.m_ActivateInteractionIcon.DeActivate();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }

    private class State
    {
        public Vector3 m_Position;
        public int m_PushLeftCount;
        public int m_PushRightCount;

        public State()
        {
        }
    }
}
