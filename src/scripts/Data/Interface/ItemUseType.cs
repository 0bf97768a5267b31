/// <summary>
/// Ways an item can be used, with NONE holding ordinal 0.
/// </summary>
public enum ItemUseType
{
  NONE,
  EQUIP,
  VIEW,
  DEVOLVE,
  BEHAVIOR
}
