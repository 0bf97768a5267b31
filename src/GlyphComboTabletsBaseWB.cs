/*
 * Owns the glyph sprites, starting and solution combos and effects shared by its tablets, and
 * checks the combination whenever any tablet finishes a flip. Solving saves state 1, locks each
 * tablet through Solve, starts the pulse effects and music, plays the activate sound, raises
 * GlyphComboTabletsBaseSolvedEvent and starts solvedCutscene if set. Torches are lit through the
 * registered activate_torches action, which clears executingAction when done.
 */
using UnityEngine;

public class GlyphComboTabletsBaseWB : WorldBehavior {
    //
    // CONSTANTS
    //
    private const string ACTION_NAME_ACTIVATE_TORCHES="activate_torches";

    //
    // DELEGATES
    //
    public delegate void GlyphComboTabletsBaseWBDelegate();

    //
    // FIELDS
    //
    public System.Collections.Generic.List<GlyphComboTabletWB> tablets;
    public Sprite[] glyphSprites;
    public Sprite[] glowSprites;
    public int[] initialCombo;
    public int[] codeCombo;
    public bool autoSolved;
    public FadePulseGroupFX fadePulseGroup;
    public MusicEmitter musicEmitterPulse;
    public TorchWB[] torches;
    public Cutscene solvedCutscene;
    public AudioClipVolPit sfxPress;
    public AudioClipVolPit sfxTurn;
    public AudioClipVolPit sfxActivate;

    //
    // EVENTS
    //
    public event GlyphComboTabletsBaseWBDelegate GlyphComboTabletsBaseSolvedEvent;

    //
    // METHODS
    //
    public bool isSolved {
        get {
            // autoSolved counts as solved without any saved state.
            return (worldObject.playerData.state == 1 || autoSolved);
        }
    }

    protected override void OnStart() {
        actionList.Add(ACTION_NAME_ACTIVATE_TORCHES, ActivateTorches);

        for (int i = 0; i < tablets.Count; i++) {
            tablets[i].GlyphComboTabletFlippedEvent += OnTabletFlipped;
        }

        if (isSolved) {
            fadePulseGroup.Activate(0f);
            musicEmitterPulse.Activate(true);

            if (solvedCutscene != null) {
                // On reload, torches are relit only when solvedCutscene is assigned.
                for (int i = 0; i < torches.Length; i++) {
                    torches[i].ToggleLights(true);
                }
            }
        }
    }

    //
    // EVENT HANDLERS
    //
    private void OnTabletFlipped(GlyphComboTabletWB glyphComboTablet) {
        bool isCorrect = true;

        for (int i = 0; i < tablets.Count; i++) {
            // A tablet still flipping counts as wrong; e.g. with codeCombo {2,0,1}, indices
            // {2,0,1} fail while any tablet is mid-flip. codeCombo needs at least tablets.Count
            // entries.
            if (tablets[i].currentCodeIndex != codeCombo[i] || tablets[i].flipping) {
                isCorrect = false;

                break;
            }
        }

        // Debug instantPuzzles solves on any completed flip, whatever the combo.
        if (isCorrect || Game.Session.World.current.worldDebug.instantPuzzles) {
            worldObject.playerData.UpdateState(1, default(Vector2));

            for (int i = 0; i < tablets.Count; i++) {
                // Solve snaps each tablet to its solution index and disables interaction, and the
                // flipping tablet's completion handler then leaves it disabled.
                tablets[i].Solve();
            }

            fadePulseGroup.Activate(0f);
            musicEmitterPulse.Activate(true);

            Game.Session.Audio.Play(AudioCategory.SOUND, sfxActivate, false);

            if (GlyphComboTabletsBaseSolvedEvent != null) {
                GlyphComboTabletsBaseSolvedEvent();
            }

            if (solvedCutscene != null) {
                Game.Session.Cutscenes.StartCutscene(solvedCutscene);
            }
        }
    }

    //
    // PRIVATE METHODS
    //
    protected override void Destructor() {
        for (int i = 0; i < tablets.Count; i++) {
            tablets[i].GlyphComboTabletFlippedEvent -= OnTabletFlipped;
        }
    }

    //
    // ACTION METHODS
    //
    private void ActivateTorches() {
        for (int i = 0; i < torches.Length; i++) {
            torches[i].ToggleLights(true);
        }

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);

        executingAction = false;
    }
}
