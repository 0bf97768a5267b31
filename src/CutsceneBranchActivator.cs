/*
 * Starts a cutscene as a branch whenever another cutscene ends, subscribing to the session's
 * ending event in Start and unsubscribing in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutsceneBranchActivator : MonoBehaviour {
    //
    // FIELDS
    //
    public Cutscene cutscene;
    public bool onceCheck;
    public List<GameCondition> conditions=new List<GameCondition>();

    //
    // UNITY METHODS
    //
    private void Start() {
        Game.Session.Cutscenes.CutsceneEndingEvent+=OnCutsceneEnding;
    }

    //
    // EVENT HANDLERS
    //
    private void OnCutsceneEnding() {
        // With onceCheck set, a cutscene whose id is already in the player's completed list is
        // skipped; one without a UniqueId is never skipped here.
        if (onceCheck && cutscene.uniqueId != null && Game.Session.Player.cutscenesComplete.Contains(cutscene.uniqueId.uId)) {
            return;
        }

        // Nothing starts from here while another branch is active.
        if (!Game.Session.Logic.IsConditionListMet(conditions) || Game.Session.Cutscenes.HasActiveBranch()) {
            return;
        }

        Game.Session.Cutscenes.StartBranch(cutscene);
    }

    private void OnDestroy() {
        Game.Session.Cutscenes.CutsceneEndingEvent-=OnCutsceneEnding;
    }
}
