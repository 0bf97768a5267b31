/*
 * Checks groups of crops against target sums each time a watched crop changes. When every group
 * matches, it sets all crops to state 2, makes them non-interactive, records a scene flag and
 * starts the solved cutscene. Groups come from groupInfos, each listing its own crops, while
 * allCrops is the set whose events are watched and which is updated on solve. A touch sound with a
 * randomized pitch plays on every change that gets past the solved-flag check, including the one
 * that solves.
 */
using UnityEngine;

public class EyesCropsLogic : MonoBehaviour
{
    private const string SCENE_FLAG_CROPS_COMPLETE = "crops_complete";

    public EyesCropWB[] allCrops;
    public EyesCropsLogicGroupInfo[] groupInfos;
    public Cutscene solvedCutscene; // Cutscene ran when puzzle is complete

    public AudioClipVolPit sfxCropsTouched; // Crops, when touched, sample and emit a color, each time with a different pitch

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_CROPS_COMPLETE))
            return;

        // Nothing is subscribed once the scene flag is set, so a solved field stays as saved.
        for (int i = 0; i < allCrops.Length; i++)
            allCrops[i].EyesCropChangedEvent += OnEyesCropChanged;
    }

    private void OnEyesCropChanged(EyesCropWB eyesCrop)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_CROPS_COMPLETE))
            return;

        bool solved = true;
        for (int i = 0; i < groupInfos.Length; i++)
        {
            int sum = 0;
            for (int j = 0; j < groupInfos[i].crops.Length; j++)
                sum += groupInfos[i].crops[j].worldObject.playerData.secondaryState + 1;

            if (sum != groupInfos[i].sum)
            {
                solved = false;
                break;
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < allCrops.Length; i++)
            {
                allCrops[i].worldObject.playerData.UpdateState(2, allCrops[i].transform.position);
                allCrops[i].canInteract = false;
            }

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_CROPS_COMPLETE);

            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }

        // Play SFX 'Crops, when touched, sample and emit a color, each time with a different pitch
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxCropsTouched.clip, sfxCropsTouched.volume, Random.Range(sfxCropsTouched.pitch - 0.3f, sfxCropsTouched.pitch + 0.3f));
    }

    private void OnDestroy()
    {
        for (int i = 0; i < allCrops.Length; i++)
            allCrops[i].EyesCropChangedEvent -= OnEyesCropChanged;
    }
}
