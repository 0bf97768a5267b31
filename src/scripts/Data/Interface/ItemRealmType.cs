/// <summary>
/// Item realm categories, with NONE at ordinal 0 and NON_VOID last.
/// </summary>
public enum ItemRealmType
{
  NONE,
  VOID,
  FOREST,
  GRAVEYARD,
  STRANGE,
  NON_VOID
}
