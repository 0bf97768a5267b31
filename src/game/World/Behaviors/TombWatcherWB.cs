/*
 * When something enters the sight hotspot, the watcher wobbles and squashes, puts out every lit
 * torch in its list, and plays a detection sound and a laugh. It subscribes to the hotspot's enter
 * event in OnStart and unsubscribes in Destructor.
 */
using DG.Tweening;
using UnityEngine;

public class TombWatcherWB : WorldBehavior
{
    // --- Public Variables ---
    // Hotspot

    public Hotspot sightHotspot;

    // Sound
    public AudioClipVolPit sfxDetected;
    public AudioClipVolPit sfxLaugh;

    // Torches
    public TorchWB[] torches;

    // --- Private Variables ---
    // Misc

    private Sequence _spotSequence = null;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Hotspot
        sightHotspot.HotspotEnterEvent += OnHotspotEntered;
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    private void OnHotspotEntered(Hotspot hotspot)
    {
        // Kills any running wobble so that a re-entry restarts it from the beginning.
        TweenUtils.KillSequence(_spotSequence, false, true);

        // A random sign picks which way the wobble starts, with an amplitude of 6 degrees about z.
        var spotSign = Random.Range(0f, 1f) >= 0.5f ? 6 : -6;

        _spotSequence = DOTween.Sequence();
        // Seven appended steps swing z through spotSign, -spotSign, half, -half, quarter, -quarter
        // and 0. For +6 that is 6, -6, 3, -3, 1.5, -1.5, 0 degrees, lasting 0.1875*2 + 0.175*5 =
        // 1.25s. The x euler angle is read when the sequence is built and held for every step.
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, spotSign), 0.1875f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, -spotSign), 0.175f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, spotSign * 0.5f), 0.175f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, -spotSign * 0.5f), 0.175f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, spotSign * 0.25f), 0.175f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, -spotSign * 0.25f), 0.175f).SetEase(Ease.InOutSine));
        _spotSequence.Append(DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new Vector3(transform.localRotation.eulerAngles.x, 0, 0), 0.1875f).SetEase(Ease.InOutSine));
        // The scale inserts overlap the first 0.3s of the rotation: a squash to (1.2,0.9) times
        // origScale, then a stretch to (0.95,1.1), then back to origScale.
        _spotSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(1.2f, 0.9f, 1f), origScale), .1f).SetEase(Ease.OutSine));
        _spotSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(.95f, 1.1f, 1f), origScale), .1f).SetEase(Ease.InOutSine));
        _spotSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), .1f).SetEase(Ease.InSine));
        _spotSequence.Play();


        for (var i = 0; i < torches.Length; i++)
        {
            // Torches that are already dark are skipped, so ToggleLights(false) is only called on
            // lit ones.
            if (!torches[i].lightsOn)
                continue;

            torches[i].ToggleLights(false);
        }

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxDetected);

        // The laugh's pitch varies around its configured value, e.g. a pitch of 1 plays somewhere
        // from 0.7 to 1.3.
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxLaugh.clip, sfxLaugh.volume, Random.Range(sfxLaugh.pitch - 0.3f, sfxLaugh.pitch + 0.3f));
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_spotSequence, false, true);

        // Hotspot
        sightHotspot.HotspotEnterEvent -= OnHotspotEntered;
    }
}
