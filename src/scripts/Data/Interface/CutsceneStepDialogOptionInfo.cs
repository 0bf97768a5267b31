/// <summary>
/// Serializable dialog choice pairing display text with the Cutscene it branches to.
/// </summary>
[System.Serializable]
public struct CutsceneStepDialogOptionInfo
{
    public string textContent;
    public Cutscene branch;
}
