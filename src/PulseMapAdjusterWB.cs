/// <summary>
/// Registers a speed_up action that doubles the DOTween timeScale of each listed tile map's pulse
/// sequence, so repeated runs compound (1, 2, 4), then clears executingAction at once.
/// </summary>
public class PulseMapAdjusterWB : WorldBehavior {
    //
    // CONSTANTS
    //
    private const string ACTION_NAME_SPEED_UP="speed_up";

    //
    // FIELDS
    //
    public FadePulseTileMapFX[] tileMaps;

    //
    // METHODS
    //
    protected override void OnStart() {
        actionList.Add(ACTION_NAME_SPEED_UP, SpeedUp);
    }

    //
    // ACTION METHODS
    //
    public void SpeedUp() {
        for (int i = 0; i < tileMaps.Length; i++) {
            tileMaps[i].pulseSequence.timeScale *= 2f;
        }

        executingAction = false;
    }

    protected override void Destructor() {
    }
}
