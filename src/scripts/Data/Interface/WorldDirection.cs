/// <summary>
/// Four compass directions in clockwise order, from NORTH at 0 to WEST at 3.
/// </summary>
public enum WorldDirection
{
  NORTH,
  EAST,
  SOUTH,
  WEST
}
