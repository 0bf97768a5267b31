/*
 * Lights a platform while any goal-zone ball rests in its zone and reports each change so a
 * listener can ask HasCorrectStatue. A saved state of 1 or more means the platform is done: it is
 * shown lit, made non-interactive and never subscribes. Otherwise enter and exit events from
 * goalZone call Refresh and then raise FounderStatuePlatformChangedEvent; Destructor kills the
 * fade and unsubscribes.
 */
using DG.Tweening;

public class FounderStatuePlatformWB : WorldBehavior {
    //
    // DELEGATES
    //
    public delegate void FounderStatuePlatformWBDelegate(FounderStatuePlatformWB statuePlatform);

    //
    // FIELDS
    //
    public WorldObject light;
    public WorldObject glow;
    public WorldObject targetStatue;
    public GoalZone goalZone;
    public GoalZoneBall targetGoalZoneBall;

    private bool _glowing;
    private Sequence _glowSequence;

    //
    // EVENTS
    //
    public event FounderStatuePlatformWBDelegate FounderStatuePlatformChangedEvent;

    //
    // METHODS
    //
    protected override void OnStart() {
        if (worldObject.playerData.state >= 1) {
            light.spriteRenderer.color = ColorUtils.ColorAlpha(light.spriteRenderer.color, 1f);
            glow.spriteRenderer.color = ColorUtils.ColorAlpha(glow.spriteRenderer.color, 0.2f);

            canInteract = false;

            return;
        }

        goalZone.GoalZoneEnterEvent += OnGoalZoneEnter;
        goalZone.GoalZoneExitEvent += OnGoalZoneExit;

        Refresh();
    }

    public void Refresh() {
        if (worldObject.playerData.state >= 1) {
            return;
        }

        // _glowing keeps extra balls from restarting the fade-in; light fades to 1 and glow to 0.2
        // over 0.5 s, the same look OnStart sets for a finished platform.
        if (goalZone.inBalls.Count >= 1 && !_glowing) {
            TweenUtils.KillSequence(_glowSequence);
            _glowSequence = DOTween.Sequence();

            _glowSequence.Insert(0f, light.spriteRenderer.DOFade(1f, 0.5f).SetEase(Ease.InOutSine));
            _glowSequence.Insert(0f, glow.spriteRenderer.DOFade(0.2f, 0.5f).SetEase(Ease.InOutSine));

            _glowSequence.Play();

            _glowing = true;
        }
        else if (goalZone.inBalls.Count == 0 && _glowing) {
            TweenUtils.KillSequence(_glowSequence);
            _glowSequence = DOTween.Sequence();

            _glowSequence.Insert(0f, light.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InOutSine));
            _glowSequence.Insert(0f, glow.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InOutSine));
            
            _glowSequence.Play();

            _glowing = false;
        }
    }

    //
    // EVENT HANDLERS
    //
    private void OnGoalZoneEnter(GoalZone goalZone, GoalZoneBall goalZoneBall) {
        Refresh();

        if (FounderStatuePlatformChangedEvent != null) {
            FounderStatuePlatformChangedEvent(this);
        }
    }

    private void OnGoalZoneExit(GoalZone goalZone, GoalZoneBall goalZoneBall) {
        Refresh();

        if (FounderStatuePlatformChangedEvent != null) {
            FounderStatuePlatformChangedEvent(this);
        }
    }

    public bool HasCorrectStatue() {
        // True only for exactly one ball that is the target; two balls including the target give
        // false.
        if (goalZone.inBalls.Count == 1 && goalZone.inBalls[0] == targetGoalZoneBall) {
            return true;
        }

        return false;
    }

    protected override void Destructor() {
        TweenUtils.KillSequence(_glowSequence);

        // Removing handlers that OnStart never added, when it returned early, is harmless for C#
        // events.
        goalZone.GoalZoneEnterEvent -= OnGoalZoneEnter;
        goalZone.GoalZoneExitEvent -= OnGoalZoneExit;
    }
}
