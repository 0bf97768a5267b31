/*
 * Mirrors whatever liftable sits on one plot. The urn shows that liftable's worldSprite and the
 * optional shadow returns to its original alpha. An empty plot clears the sprite and hides the
 * shadow. Subscribing to the plot's events and the first Refresh happen on the first Update, not
 * in OnStart.
 */
using UnityEngine;

public class UrnCaseWB : WorldBehavior
{
    // --- Public Variables ---
    // Objects

    public WorldObject urn;
    public WorldObject shadow;

    // Liftables

    public LiftablePlotWB liftablePlot;

    // --- Private Variables ---
    // Misc

    private float _origShadowAlpha;

    /// <summary>
    /// Ensures the setup in Update runs only once.
    /// </summary>
    private bool _inited = false;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Alpha
        if (shadow != null)
            _origShadowAlpha = shadow.spriteRenderer.color.a;
    }

    // ----------------------------------------------
    // Update
    // ----------------------------------------------

    private void Update()
    {
        // After the first frame's setup, Update does nothing.
        if (_inited)
            return;

        // Liftable
        liftablePlot.LiftableLiftedEvent += OnLiftableLifted;
        liftablePlot.LiftablePlottedEvent += OnLiftablePlotted;

        Refresh();

        _inited = true;
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    private void Refresh()
    {
        if (liftablePlot.liftable != null)
        {
            // The urn takes the plotted liftable's world sprite, so it looks like the placed
            // object.
            urn.spriteRenderer.sprite = liftablePlot.liftable.worldSprite;

            if (shadow != null)
                shadow.spriteRenderer.color = ColorUtils.ColorAlpha(shadow.spriteRenderer.color, _origShadowAlpha);
        }
        else
        {
            // With no liftable, the urn shows no sprite at all.
            urn.spriteRenderer.sprite = null;

            if (shadow != null)
                shadow.spriteRenderer.color = ColorUtils.ColorAlpha(shadow.spriteRenderer.color, 0f);
        }

    }

    private void OnLiftableLifted()
    {
        Refresh();
    }

    private void OnLiftablePlotted()
    {
        Refresh();
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        // Liftable
        liftablePlot.LiftableLiftedEvent -= OnLiftableLifted;
        liftablePlot.LiftablePlottedEvent -= OnLiftablePlotted;
    }
}
