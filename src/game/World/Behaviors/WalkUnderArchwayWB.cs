/*
 * Detects a character walking through the archway from one side to the other while the fox shrine
 * run is active, meaning its start flag is set and its end flag is not. On enter it records
 * whether the character is at or above the archway's y. On exit it compares the new side with that
 * record. A change of side raises WalkedUnderEvent, blinks the orb and plays a sound.
 */
using DG.Tweening;

public class WalkUnderArchwayWB : WorldBehavior
{
    // --- Public Variables ---
    // References

    public FoxShrineWB foxShrine;

    // Objects
    
    public WorldObject orbInner;
    public WorldObject orbGlow;

    // Sounds
    
    public AudioClipVolPit sfxWalkUnder;

    // --- Private Variables ---
    // Misc

    private bool _underArchway;
    /// <summary>
    /// True when the character was at or above the archway's y at the moment it entered.
    /// </summary>
    private bool _above;
    private Sequence _blinkSequence;

    // Events

    public event WalkUnderArchwayWBDelegate WalkedUnderEvent;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    protected override void OnCharacterEnter(Character character)
    {
        // Outside the active window between the shrine's start and end flags, entries are ignored.
        if (Game.Session.Player.GetGlobalFlag(foxShrine.startGlobalFlag) == GameFlag.VALUE_NOT_SET || Game.Session.Player.GetGlobalFlag(foxShrine.endGlobalFlag) != GameFlag.VALUE_NOT_SET)
            return;

        // Further enters while already inside are ignored, so the first entry decides the starting
        // side.
        if (_underArchway)
            return;

        _underArchway = true;

        _above = character.transform.position.y >= transform.position.y;
    }

    protected override void OnCharacterExit(Character character)
    {
        if (Game.Session.Player.GetGlobalFlag(foxShrine.startGlobalFlag) == GameFlag.VALUE_NOT_SET || Game.Session.Player.GetGlobalFlag(foxShrine.endGlobalFlag) != GameFlag.VALUE_NOT_SET)
            return;

        // An exit with no recorded entry cannot be judged, so it is ignored.
        if (!_underArchway)
            return;

        _underArchway = false;

        // Example: with the archway at y 3, entering at y 5 records above. Exiting at y 1 is
        // below, so a crossing is counted. Exiting at y 4 counts nothing.
        if (_above != character.transform.position.y >= transform.position.y)
        {
            if (WalkedUnderEvent != null) WalkedUnderEvent.Invoke(this);

            TweenUtils.KillSequence(_blinkSequence, true, true);

            _blinkSequence = DOTween.Sequence();
            // The inner orb fades up to full over 0.5s and back to 0 over the next 0.5s, while the
            // glow peaks at 0.25 alpha on the same timing.
            _blinkSequence.Insert(0f, orbInner.spriteRenderer.DOFade(1f, 0.5f).SetEase(Ease.OutSine));
            _blinkSequence.Insert(0.5f, orbInner.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InSine));
            _blinkSequence.Insert(0f, orbGlow.spriteRenderer.DOFade(0.25f, 0.5f).SetEase(Ease.OutSine));
            _blinkSequence.Insert(0.5f, orbGlow.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InSine));
            _blinkSequence.Play();

            Game.Session.Audio.Play(AudioCategory.SOUND, sfxWalkUnder);
        }
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_blinkSequence, false, true);
    }

    // ----------------------------------------------
    // Class
    // ----------------------------------------------

    public delegate void WalkUnderArchwayWBDelegate(WalkUnderArchwayWB walkUnderArchway);
}
