/*
 * Component holding shared sound clips, each with its own volume and pitch, for levers, items,
 * torches, foliage, quest notices, lantern swings and spoken voices. GameHook stores it on the
 * session, where other code can reach these clips.
 */
using UnityEngine;

public class SoundLibrary : MonoBehaviour
{
    public AudioClipVolPit sfxLeverPull;
    public AudioClipVolPit sfxLeverFail;

    public AudioClipVolPit sfxItemCollect;
    public AudioClipVolPit sfxItemPlace;
    public AudioClipVolPit sfxItemDrop;
    public AudioClipVolPit sfxItemDigUp;

    public AudioClipVolPit sfxTorchLit;
    public AudioClipVolPit sfxTorchExtinguished;

    public AudioClipVolPit sfxFoilageTuffleBounce;
    public AudioClipVolPit sfxFoilageTuffleRotate;

    public AudioClipVolPit sfxQuestNotification;
    public AudioClipVolPit sfxLanturnSwing;

    public AudioClipVolPit voicePaper;
    public AudioClipVolPit voiceNarrator;
    public AudioClipVolPit voiceWood;
    public AudioClipVolPit voiceStone;
    public AudioClipVolPit voicePlaque;
}
