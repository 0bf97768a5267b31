using UnityEngine;

// An NPC routine. The Npc updates its routines from the highest priority down; a routine that acts
// claims the Npc's aiPriorityIndex so lower ones stand by.
[RequireComponent(typeof(Npc))]
public class ArtificialIntelligence : MonoBehaviour
{
    public int priorityIndex;

    protected Npc npc;

    private void Awake()
    {
        npc = GetComponent<Npc>();
    }

    private void Start()
    {
        npc.LinkAiBehavior(this);
    }

    // Returns false when a higher priority routine has the Npc this frame
    protected bool ClaimPriority()
    {
        if (npc.aiPriorityIndex > priorityIndex)
        {
            return false;
        }

        npc.aiPriorityIndex = priorityIndex;
        return true;
    }

    public virtual void UpdateAI()
    {
    }

    // reset: the Npc is deactivated (else only paused)
    public virtual void Disable(bool reset)
    {
    }

    private void OnDestroy()
    {
        npc.UnlinkAiBehavior(this);
    }
}
