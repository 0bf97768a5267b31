/// <summary>
/// Serializable recipe: result item, input item definitions, and left and right piston integer
/// arrays.
/// </summary>
[System.Serializable]
public struct PipeTreeWBRecipe
{
    public ItemDefinition resultItemDefinition;

    public ItemDefinition[] itemDefs;

    public int[] leftPistons;

    public int[] rightPistons;
}
