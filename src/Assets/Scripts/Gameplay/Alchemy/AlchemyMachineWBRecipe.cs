/// <summary>
/// Inspector data for one recipe: input items, lever states and results.
/// </summary>
[System.Serializable]
public struct AlchemyMachineWBRecipe
{
    public ItemDefinition[] itemDefs;

    public int[] waveSignature; // Lever states, one per lever

    public ItemDefinition resultItemDefinition;

    public string resultSceneFlag;

    public Cutscene resultCutscene;
}
