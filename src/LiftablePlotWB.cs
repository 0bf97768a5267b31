using UnityEngine;
using DG.Tweening;

/// <summary>
/// Spot where a carried liftable is set down. It holds at most one liftable and refuses interaction
/// while occupied.
/// </summary>
public class LiftablePlotWB : WorldBehavior
{
    // anim triggers
    const string PICKUP_ANIM_TRIGGER = "pickup";
    const string GRAB_ANIM_TRIGGER = "grab";

    // delegates
    public delegate void LiftablePlotWBDelegate ();
    public event LiftablePlotWBDelegate LiftableLiftedEvent;
    public event LiftablePlotWBDelegate LiftablePlottedEvent;

    // editor values
    public bool toGround;
    public AudioClipVolPit sfxPlaceDown;

    // runtime values
    private LiftableWB _liftable;

    /// <summary>
    /// The setter also sets canInteract, so always assign through this property rather than
    /// _liftable.
    /// </summary>
    public LiftableWB liftable
    {
        get
        {
            return _liftable;
        }
        set
        {
            _liftable = value;

            // automatically lock liftable plot from further interaction
            if (_liftable != null)
            {
                canInteract = false;
            }
            // else allow interaction
            else
            {
                canInteract = true;
            }
        }
    }

    protected override void OnAwake ()
    {
        // Plots live on their own layer so LiftableWB.OnStart can find one under a saved position
        // with an OverlapPoint mask.
        gameObject.layer = World.LIFTABLEPLOT_PHYS_LAYER; // trigger
    }

    public void BreakConnection()
    {
        if (liftable == null)
        {
            return;
        }

        // Cleared before the event fires, so handlers already see an empty, interactive plot.
        liftable = null;

        if (LiftableLiftedEvent != null)
        {
            LiftableLiftedEvent();
        }
    }

    protected override void OnCharacterAltInteract(Character character)
    {
        // Nothing to place unless the character is carrying a liftable.
        if (character.liftable == null)
        {
            return;
        }

        // face triggered character towards plot
        character.FaceTowards(transform.position, true, true);

        // trigger animation
        character.AnimationTrigger(toGround ? PICKUP_ANIM_TRIGGER : GRAB_ANIM_TRIGGER, true);

        // set up Plot after animation steps instead
        character.AnimationStepEvent += OnObjectPlotted;
    }

    /// <summary>
    /// Runs on the first animation step after alt-interact. It unsubscribes itself so later steps
    /// don't place the object again.
    /// </summary>
    private void OnObjectPlotted (Character character)
    {
        // unbind animation calback
        character.AnimationStepEvent -= OnObjectPlotted;

        // activate object inside inventory slot
        LiftableWB liftableObject = character.liftable;
        // Lifting deactivated the object, so it is re-enabled before moving it. Saved state 1 lets
        // LiftableWB.OnStart restore it at this position.
        liftableObject.gameObject.SetActive(true);

        // instantly move object to Plot center
        liftableObject.transform.position = transform.position;

        // make sure object has correct layer order
        liftableObject.worldObject.RefreshSortingOrder();

        // update object playerData
        liftableObject.worldObject.playerData.UpdateState(1, liftableObject.transform.position);

        // remove object from character inventory
        character.UnliftObject();

        // set reference to Liftable object
        liftable = liftableObject;

        // set reference from Liftable object back to Plot
        liftable.liftablePlot = this;

        // play Liftable placement animations
        liftable.PlayPlotAnimation();

        // dispatch event
        if (LiftablePlottedEvent != null)
        {
            LiftablePlottedEvent();
        }

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxPlaceDown);
    }
}
