/// <summary>
/// Two inventory modes, NORMAL at ordinal 0 and GIFT at 1.
/// </summary>
public enum InventoryModeType
{
    NORMAL,
    GIFT
}
