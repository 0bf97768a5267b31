/*
 * Solves a room-rearranging puzzle when every rearrange object's state equals the value at the
 * same index in rearrangeOrder. Each RearrangeChangedEvent re-checks the whole room and plays a
 * randomly pitched sound. Success disables interaction, sets the completion flag and starts
 * solvedCutscene. On load after completion, the objects start out non-interactive and are never
 * subscribed.
 */
using UnityEngine;

public class RearrangeRoomLogic : MonoBehaviour
{
    public const string SCENE_FLAG_REARRANGE_START = "rearrange_start";
    public const string SCENE_FLAG_REARRANGE_COMPLETE = "rearrange_complete";

    public RearrangeWB[] rearrangeObjects;
    public int[] rearrangeOrder;

    public Cutscene solvedCutscene;

    public AudioClipVolPit sfxRearrange;

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_REARRANGE_COMPLETE))
        {
            for (int i = 0; i < rearrangeObjects.Length; i++)
            {
                rearrangeObjects[i].canInteract = false;
            }
        }
        else
        {
            for (int i = 0; i < rearrangeObjects.Length; i++)
            {
                rearrangeObjects[i].RearrangeChangedEvent += OnRearrangeChanged;
            }
        }
    }

    private void OnRearrangeChanged(RearrangeWB rearrange)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_REARRANGE_COMPLETE))
        {
            return;
        }

        bool isComplete = true;
        // If the arrays differ in length, the room can only be solved through instantPuzzles.
        if (rearrangeObjects.Length != rearrangeOrder.Length)
        {
            isComplete = false;
        }
        else
        {
            for (int i = 0; i < rearrangeObjects.Length; i++)
            {
                if (rearrangeObjects[i].worldObject.playerData.state != rearrangeOrder[i])
                {
                    isComplete = false;
                    break;
                }
            }
        }

        if (isComplete || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < rearrangeObjects.Length; i++)
            {
                rearrangeObjects[i].canInteract = false;
            }

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_REARRANGE_COMPLETE);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }

        // The sound also plays on the change that solves the puzzle. Pitch varies by up to 0.2
        // either way, so a base pitch of 1 gives a value from 0.8 to 1.2.
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxRearrange.clip, sfxRearrange.volume, Random.Range(sfxRearrange.pitch - 0.2f, sfxRearrange.pitch + 0.2f));
    }

    private void OnDestroy()
    {
        for (int i = 0; i < rearrangeObjects.Length; i++)
        {
            rearrangeObjects[i].RearrangeChangedEvent -= OnRearrangeChanged;
        }
    }
}
