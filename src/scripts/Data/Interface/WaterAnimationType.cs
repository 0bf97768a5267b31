/// <summary>
/// Water animation choice: none, or scroll, at ordinals 0 and 1.
/// </summary>
public enum WaterAnimationType
{
  NONE,
  SCROLL
}
