/*
 * Switches between idle pauses and walks to random points near the Npc. It runs only while the
 * character's movement is not frozen and no higher-priority routine holds the Npc. A walk ends
 * once the navigation agent has no path and none pending. The next idle then lasts a random time,
 * measured on npc.aiLifetime.
 */
using UnityEngine;

// Wanders around the Npc's position, idling between walks
public class MeanderAI : ArtificialIntelligence
{
    public float spreadRadius = 1f;
    public float idleSecsMin = 1f;
    public float idleSecsMax = 3f;
    public Vector3 spreadOffset; // Meander centre relative to the Npc (kept where it was when the Npc is repositioned)

    private bool _walking;
    private float _idleEndTime;

    public override void UpdateAI()
    {
        Character character = npc.character;
        // The frozen check comes first, so a frozen Npc is not claimed by this routine.
        if (character.movementFrozen || !ClaimPriority())
        {
            return;
        }

        if (_walking)
        {
            if (!character.polyNavAgent.hasPath && !character.polyNavAgent.pathPending)
            {
                _walking = false;
                // Example: at aiLifetime 12 with the default 1 to 3 seconds, the next walk starts
                // between 13 and 15.
                _idleEndTime = npc.aiLifetime + Random.Range(idleSecsMin, idleSecsMax);
            }
            return;
        }

        if (npc.aiLifetime < _idleEndTime)
        {
            return;
        }

        // The destination is the Npc position plus spreadOffset, plus a random direction times a
        // random distance of up to spreadRadius. A zero random vector normalizes to zero, which
        // sends the Npc to the centre itself.
        Vector3 destination = transform.position + spreadOffset + (new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0)).normalized * Random.Range(0, spreadRadius);
        character.SetDestination(destination);
        _walking = true;
    }

    public override void Disable(bool reset)
    {
        if (_walking && npc.character != null)
        {
            npc.character.StopDestination();
        }
        _walking = false;

        // Only a reset clears the idle timer, so a routine that was merely paused keeps waiting
        // out its idle time.
        if (reset)
        {
            _idleEndTime = 0f;
        }
    }
}
