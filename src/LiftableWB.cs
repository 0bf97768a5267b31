/*
 * Represents an object a character can pick up and set down, and restores its saved placement on
 * start. Saved state 0 leaves it where the scene put it, 1 moves it to its stored position, and 2
 * also blocks interaction; at start it links itself to any plot trigger under its position.
 * Alternate interaction plays a pickup or grab animation, and the lift itself runs on the
 * character's next animation step, which hides the object in the character's lift slot and breaks
 * its plot link.
 */
using UnityEngine;
using DG.Tweening;

public class LiftableWB : WorldBehavior
{
    // anim triggers
    const string PICKUP_ANIM_TRIGGER = "pickup";
    const string GRAB_ANIM_TRIGGER = "grab";

    // delegates
    public delegate void LiftableWBDelegate ();
    public event LiftableWBDelegate LiftableLiftedEvent;

    // editor values
    public LiftableDefinition definition;
    public Sprite worldSprite;
    public string worldDescription;
    public UiDialogBoxStyleType styleType;
    public bool fromGround;
    public AudioClipVolPit sfxLiftUp;

    // runtime values
    private LiftablePlotWB _liftablePlot;
    private FoliageTuffleWB _foliageTuffle;
    private Sequence _plotSequence;

    public LiftablePlotWB liftablePlot
    {
        get
        {
            return _liftablePlot;
        }
        set
        {
            _liftablePlot = value;
        }
    }

    protected override void OnStart ()
    {
        // The definition's name, when set, overrides the world object's display name; otherwise
        // the existing one is kept.
        if (!StringUtils.IsEmpty(definition.liftableName))
        {
            worldObject.displayName = definition.liftableName;
        }

        // State 2 is written by LockLifting, so a locked object reloads in place and stays
        // non-interactive.
        switch (worldObject.playerData.state)
        {
            case 0:
                break;
            case 1:
                transform.position = worldObject.playerData.position;
                break;
            case 2:
                transform.position = worldObject.playerData.position;
                canInteract = false;
                break;
        }

        // if currently overlapping liftable plot, set up references
        Collider2D plotCollider = Physics2D.OverlapPoint(transform.position, 1 << World.LIFTABLEPLOT_PHYS_LAYER);

        // The mask 1 << layer limits the point test to plot triggers; linking both sides here also
        // makes the plot refuse further interaction through its liftable setter.
        if (plotCollider != null)
        {
            liftablePlot = plotCollider.GetComponent<LiftablePlotWB>();
            liftablePlot.liftable = this;
        }

        _foliageTuffle = GetComponent<FoliageTuffleWB>();
    }

    protected override void OnCharacterInteract(Character character)
    {
        // Without a description, plain interaction does nothing; the alternate interaction still
        // lifts.
        if (StringUtils.IsEmpty(worldDescription))
        {
            return;
        }

        character.FaceTowards(transform.position, true, true);
        Game.Session.Dialog.PlaySimpleLine(worldDescription, styleType);
    }

    protected override void OnCharacterAltInteract (Character character)
    {
        // face triggered character towards liftable
        character.FaceTowards(transform.position, true, true);

        // trigger animation
        character.AnimationTrigger(fromGround ? PICKUP_ANIM_TRIGGER : GRAB_ANIM_TRIGGER, true);

        // set up OnLifted after animation steps instead
        character.AnimationStepEvent += OnObjectLifted;
    }

    /// <summary>
    /// Runs once per lift: OnCharacterAltInteract subscribes it and it unsubscribes itself first,
    /// so later animation steps don't repeat it.
    /// </summary>
    public void OnObjectLifted (Character character)
    {
        // unbind animation calback
        character.AnimationStepEvent -= OnObjectLifted;

        // Only the player's avatar clears the equipped slot (-1) and refreshes the inventory UI;
        // other characters just unequip.
        if (character == Game.Session.playerAvatar.character)
        {
            Game.Session.Player.equippedSlotIndex = -1;
            Game.Session.gameCanvas.inventoryContainer.inventory.Refresh(false);
        }

        // detach equipped item from character
        character.UnequipItem();

        // kill animations
        TweenUtils.KillSequence(_plotSequence, true);

        if (_foliageTuffle != null)
        {
            _foliageTuffle.Stop();
        }

        // put object inside Liftable slot on character
        character.LiftObject(this);

        // break off plot connection
        if (liftablePlot != null)
        {
            // BreakConnection clears the plot's reference, re-enables the plot and raises its
            // lifted event; the local reference is nulled afterwards so both sides agree.
            liftablePlot.BreakConnection();
            liftablePlot = null;
        }

        // server directive: stop keeping track of object
        worldObject.PullCharacterOutTrigger(character);

        // hide this object from scene
        gameObject.SetActive(false);

        // dispatch event
        if (LiftableLiftedEvent != null)
        {
            LiftableLiftedEvent();
        }

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxLiftUp);
    }

    /// <summary>
    /// Restarts the placement animation, which the plot calls after snapping the object to its
    /// center; any running sequence is killed first so the scale tweens don't stack.
    /// </summary>
    public void PlayPlotAnimation ()
    {
        TweenUtils.KillSequence(_plotSequence, true);

        if (definition.plotAnimationType == LiftablePlotAnimationType.NONE)
        {
            return;
        }

        _plotSequence = DOTween.Sequence();
        switch (definition.plotAnimationType)
        {
            case LiftablePlotAnimationType.NONE:
                break;
            case LiftablePlotAnimationType.BOUNCE:
                // BOUNCE runs three 0.1 s scale tweens relative to origScale: squash to 1.2 x 0.9
                // at 0 s, stretch to 0.95 x 1.1 at 0.1 s, then back to 1 x 1 at 0.2 s, 0.3 s in
                // all.
                _plotSequence.Insert(0, transform.DOScale(Vector3.Scale(new Vector3(1.2f, 0.9f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
                _plotSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
                _plotSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
                break;
        }
        _plotSequence.Play();
    }

    public void LockLifting ()
    {
        // Persists the lock; the state 2 case in OnStart reapplies it on reload.
        worldObject.playerData.UpdateState(2, transform.position);
        canInteract = false;
    }

    protected override void Destructor ()
    {
        TweenUtils.KillSequence(_plotSequence, false);
    }
}
