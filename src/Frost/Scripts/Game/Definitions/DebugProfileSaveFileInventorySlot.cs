/// <summary>
/// One inventory slot in a debug save: an item and its count.
/// </summary>
[System.Serializable]
public class DebugProfileSaveFileInventorySlot
{
	public ItemDefinition itemDefinition;
	public int itemCount = 1;
}
