[System.Serializable]
public struct ItemTimeSwapWBSwapInfo
{
    public ItemDefinition itemDefinition;

    public int clockMins;
}
