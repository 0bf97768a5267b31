/*
 * Lights its torches when the activate_torches action runs, saving state 1 at its position, and
 * relights them on load when that state is set and the inherited conditions pass with orCheck.
 */
using UnityEngine;

public class OriginGateTorchesWB : WorldBehavior {
    //
    // CONSTANTS
    //
    private const string ACTION_NAME_ACTIVATE_TORCHES="activate_torches";

    //
    // FIELDS
    //
    public TorchWB[] torches;

    //
    // METHODS
    //
    protected override void OnStart() {
        actionList.Add(ACTION_NAME_ACTIVATE_TORCHES, ActivateTorches);

        if (worldObject.playerData.state > 0 && Game.Session.Logic.IsConditionListMet(conditions, orCheck)) {
            for (int i = 0; i < torches.Length; i++) {
                torches[i].ToggleLights(true);
            }
        }
    }

    //
    // ACTION METHODS
    //
    private void ActivateTorches() {
        worldObject.playerData.UpdateState(1, transform.position);

        for (int i = 0; i < torches.Length; i++) {
            torches[i].ToggleLights(true);
        }

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);

        // Cleared at once, since lighting needs no wait.
        executingAction = false;
    }

    protected override void Destructor() {
    }
}
