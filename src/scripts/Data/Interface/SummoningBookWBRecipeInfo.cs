/// <summary>
/// Serializable summoning recipe: remains item, skull torch colour indexes, scene flag, Npc and
/// Cutscene.
/// </summary>
[System.Serializable]
public struct SummoningBookWBRecipeInfo
{
    public ItemDefinition remainsItemDef;

    public int[] skullTorchColorIndexes;

    public string summonSceneFlag;

    public Npc summonNpc;

    public Cutscene summonCutscene;
}
