/*
 * Waits for tablet bases to report themselves solved. When every base's isSolved is true, it
 * records a scene flag and starts the solved cutscene. If the flag is already set at Start, no
 * events are subscribed.
 */
using UnityEngine;

public class GlyphComboTabletGroupLogic : MonoBehaviour
{
    private const string SCENE_FLAG_TABLETS_SOLVED = "tablets_solved";

    public GlyphComboTabletsBaseWB[] tabletBases;
    public Cutscene solvedCutscene; // Cutscene ran when puzzle is complete

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_TABLETS_SOLVED))
            return;

        for (int i = 0; i < tabletBases.Length; i++)
            tabletBases[i].GlyphComboTabletsBaseSolvedEvent += OnTabletBaseSolved;
    }

    private void OnTabletBaseSolved()
    {
        // Each event rechecks all bases, so the order in which they are solved does not matter.
        bool solved = true;
        for (int i = 0; i < tabletBases.Length; i++)
        {
            if (!tabletBases[i].isSolved)
            {
                solved = false;
                break;
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_TABLETS_SOLVED);

            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < tabletBases.Length; i++)
            tabletBases[i].GlyphComboTabletsBaseSolvedEvent -= OnTabletBaseSolved;
    }
}
