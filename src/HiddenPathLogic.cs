/*
 * Detects a walk along a hidden path. Entering the start hotspot arms _onPath, leaving the path
 * hotspot disarms it, and entering the end hotspot while still armed sets the scene flag, starts
 * the solved cutscene and removes all three listeners. If the flag is already set at Start, no
 * listeners are added.
 */
using UnityEngine;

public class HiddenPathLogic : MonoBehaviour
{
    public const string SCENE_FLAG_PATH_WALKED = "path_walked";

    public Hotspot hotspotPath; // The path
    public Hotspot hotspotStart; // On the actual correct path
    public Hotspot hotspotEnd; // Where to trigger the correct path has been walked
    public Cutscene solvedCutscene; // Cutscene ran when the player has successfully walked the path

    private bool _onPath;

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_PATH_WALKED))
            return;

        hotspotStart.HotspotEnterEvent += OnStartEnter;
        hotspotPath.HotspotExitEvent += OnPathExit;
        hotspotEnd.HotspotEnterEvent += OnEndEnter;
    }

    private void OnStartEnter(Hotspot hotspot)
    {
        if (_onPath)
            return;

        _onPath = true;
    }

    private void OnPathExit(Hotspot hotspot)
    {
        if (!_onPath)
            return;

        _onPath = false;
    }

    private void OnEndEnter(Hotspot hotspot)
    {
        // Reaching the end without passing the start, or after stepping off the path, does
        // nothing; the player must enter the start again.
        if (!_onPath)
            return;

        _onPath = false;

        Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_PATH_WALKED);

        Game.Session.Cutscenes.StartCutscene(solvedCutscene);

        // Removing the listeners stops any further solve; OnDestroy removes them again.
        UnlistenToHotspots();
    }

    private void UnlistenToHotspots()
    {
        hotspotStart.HotspotEnterEvent -= OnStartEnter;
        hotspotPath.HotspotExitEvent -= OnPathExit;
        hotspotEnd.HotspotEnterEvent -= OnEndEnter;
    }

    private void OnDestroy()
    {
        UnlistenToHotspots();
    }
}
