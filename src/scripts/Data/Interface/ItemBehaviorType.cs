/// <summary>
/// Two item behaviour kinds, TOOT at ordinal 0 and SPRINKLE at 1.
/// </summary>
public enum ItemBehaviorType
{
  TOOT,
  SPRINKLE
}
