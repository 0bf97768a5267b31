/*
 * Runs one action list when a character crosses the trigger, on enter, on exit or on both,
 * depending on onExit and onBoth, and raises the matching event before the list runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hotspot : MonoBehaviour
{
    public delegate void HotspotDelegate(Hotspot hotspot);
    public event HotspotDelegate HotspotEnterEvent;
    public event HotspotDelegate HotspotExitEvent;

    /// <summary>
    /// With onBoth false, onExit set means exit only and onExit clear means enter only; onBoth
    /// enables both directions and overrides onExit.
    /// </summary>
    public bool onExit;
    public bool onBoth;
    /// <summary>
    /// When false, only the player avatar's character triggers the hotspot.
    /// </summary>
    public bool allCharacters;

    /// <summary>
    /// The same list runs for enter and for exit.
    /// </summary>
    public List<GameConditionsActions> conditionsActionsList = new List<GameConditionsActions>();

    void Awake()
    {
        gameObject.layer = World.CONTROL_PHYS_LAYER;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Must be a Character
        Character character = other.GetComponent<Character>();
        if ((onExit && !onBoth) || character == null || (!allCharacters && character != Game.Session.playerAvatar.character))
        {
            return;
        }

        if (HotspotEnterEvent != null)
        {
            HotspotEnterEvent(this);
        }

        Game.Session.Logic.ExecuteConditionsActionsList(conditionsActionsList);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // Must be a Character
        Character character = other.GetComponent<Character>();
        if ((!onExit && !onBoth) || character == null || (!allCharacters && character != Game.Session.playerAvatar.character))
        {
            return;
        }

        if (HotspotExitEvent != null)
        {
            HotspotExitEvent(this);
        }

        Game.Session.Logic.ExecuteConditionsActionsList(conditionsActionsList);
    }
}
