using UnityEngine;

// A piece of the room that cycles through its arrangements when interacted with; the state is the arrangement index
public class RearrangeWB : WorldBehavior
{
    public delegate void RearrangeWBDelegate(RearrangeWB rearrange);
    public event RearrangeWBDelegate RearrangeChangedEvent;

    private const string GRAB_ANIM_TRIGGER = "grab";

    public Sprite[] arrangementSprites;

    protected override void OnStart()
    {
        Refresh();
    }

    protected override void OnCharacterInteract(Character character)
    {
        character.FaceTowards(transform.position);
        character.AnimationTrigger(GRAB_ANIM_TRIGGER);

        // Wraps back to the first arrangement; with 3 sprites, state 2 goes to 0.
        // arrangementSprites must not be empty, or the modulo divides by zero.
        worldObject.playerData.UpdateState((worldObject.playerData.state + 1) % arrangementSprites.Length, transform.position);
        Refresh();

        if (RearrangeChangedEvent != null)
        {
            RearrangeChangedEvent(this);
        }
    }

    private void Refresh()
    {
        // The saved state must be a valid index into arrangementSprites.
        worldObject.spriteRenderer.sprite = arrangementSprites[worldObject.playerData.state];
    }
}
