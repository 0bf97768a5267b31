using UnityEngine;

public class HeadMazeResetLogic : MonoBehaviour
{
    public Hotspot hotspot;
    public LocalState localState; // The torch state that will be set to zero when this hotspot is entered
    public string sceneFlag;
    // - Torches to be relit
    public TorchWB[] torches;

    private void Start()
    {
        hotspot.HotspotEnterEvent += OnHotspotEnter;
    }

    private void OnHotspotEnter(Hotspot hotspot)
    {
        // Reset only from a nonzero state, so re-entering after a reset neither unsets the flag
        // again nor replays the torch sound.
        if (localState.state != 0)
        {
            localState.state = 0;
            Game.Session.Player.UnsetSceneFlag(null, sceneFlag);

            // Relight torches
            for (int i = 0; i < torches.Length; i++)
                torches[i].ToggleLights(true);

            Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit, false);
        }
    }

    private void OnDestroy()
    {
        hotspot.HotspotEnterEvent -= OnHotspotEnter;
    }
}
