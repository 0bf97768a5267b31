/// <summary>
/// Three equippable kinds, with ordinals SHOVEL 0, BOTTLE 1 and TORCH 2.
/// </summary>
public enum EquipType
{
  SHOVEL,
  BOTTLE,
  TORCH
}
