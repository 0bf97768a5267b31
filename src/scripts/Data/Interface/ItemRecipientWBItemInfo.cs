[System.Serializable]
public struct ItemRecipientWBItemInfo
{
    public ItemDefinition itemDefinition;

    public int count;
}
