/*
 * Each pull of a lever turns the vault door by 45 degrees, with mirrored levers turning it the
 * other way. The pull also records the step in the door's secondaryState. Both paired levers stay
 * disabled until the pull sequence completes. LockLever marks the lever as locked (state 1), which
 * keeps it disabled from then on, including on later loads.
 */
using DG.Tweening;

public class VaultDoorLeverWB : WorldBehavior
{
    // --- Private Variables ---
    // Animation constants

    private const string GRAB_ANIM_TRIGGER = "grab";

    // Rotation constants

    private const float LEVER_ROTATION_FROM = +32f;
    private const float LEVER_ROTATION_TO = -32f;

    // --- Public Variables ---
    // Objects

    public WorldObject lever;
    public VaultDoorLeverWB otherVaultDoorLever;
    public VaultDoorWB vaultDoor;

    // State

    public bool mirrored;

    // --- Private Variables ---
    // Misc

    private Sequence _doorSequence = null;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Saved state 1 means LockLever was called, so the lever stays unusable.
        if (worldObject.playerData.state == 1)
            canInteract = false;
    }

    // ----------------------------------------------
    // Interaction
    // ----------------------------------------------

    protected override void OnCharacterInteract(Character character)
    {
        canInteract = false;
        // The paired lever is disabled as well, so only one pull can run at a time.
        otherVaultDoorLever.canInteract = false;

        character.FaceTowards(transform.position);

        character.AnimationTrigger(GRAB_ANIM_TRIGGER, true);

        // Non-mirrored pulls add 1 and rotate the door by -45 degrees, mirrored pulls subtract 1
        // and rotate by +45. This matches VaultDoorWB restoring its angle as -45 * secondaryState,
        // e.g. a count of 2 gives -90 degrees.
        vaultDoor.worldObject.playerData.secondaryState = MathUtils.Wrap(vaultDoor.worldObject.playerData.secondaryState + (mirrored ? -1 : 1), 0, 7);

        TweenUtils.KillSequence(_doorSequence, false, true);

        _doorSequence = DOTween.Sequence().OnComplete(OnDoorAnimationComplete);
        // LocalAxisAdd makes the turn relative to the current angle. It runs from 0.375s to
        // 1.625s.
        _doorSequence.Insert(0.375f, vaultDoor.transform.DOLocalRotate(new UnityEngine.Vector3(0f, 0f, mirrored ? 45 : -45), 1.25f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine));
        
        // The lever swings out from 0.125s to 0.625s and back from 1.375s to 1.875s, so the
        // sequence, and the re-enabling of both levers, ends at 1.875s.
        _doorSequence.Insert(0.125f, lever.transform.DOLocalRotate(new UnityEngine.Vector3(0f, 0f, mirrored ? LEVER_ROTATION_FROM : LEVER_ROTATION_TO), 0.5f).SetEase(Ease.InOutSine));
        _doorSequence.Insert(1.375f, lever.transform.DOLocalRotate(new UnityEngine.Vector3(0f, 0f, mirrored ? LEVER_ROTATION_TO : LEVER_ROTATION_FROM), 0.5f).SetEase(Ease.InOutSine));

        // Each sound callback is timed to a motion: the pull sound with the swing out, the door
        // sound just after the door starts turning, and the fail sound with the swing back.
        _doorSequence.InsertCallback(0.125f, PlayLeverPullSound);
        _doorSequence.InsertCallback(1.375f, PlayLeverFailSound);
        _doorSequence.InsertCallback(0.5f, PlayVaultDoorRotateSound);

        _doorSequence.Play();
    }

    private void OnDoorAnimationComplete()
    {
        canInteract = true;
        otherVaultDoorLever.canInteract = true;
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    public void LockLever()
    {
        TweenUtils.KillSequence(_doorSequence, true, false);

        // Saving state 1 is what makes OnStart disable this lever on later loads.
        worldObject.playerData.UpdateState(1, transform.position);

        canInteract = false;
        otherVaultDoorLever.canInteract = false;
    }

    private void PlayLeverPullSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverPull);
    }

    private void PlayLeverFailSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverFail);
    }

    private void PlayVaultDoorRotateSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, vaultDoor.sfxVaultDoorRotate);
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_doorSequence, false, true);
    }
}
