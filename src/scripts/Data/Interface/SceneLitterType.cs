/// <summary>
/// Scene litter kinds, where COLLECTABLE is the only member.
/// </summary>
public enum SceneLitterType
{
  COLLECTABLE
}
