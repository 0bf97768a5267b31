/// <summary>
/// Plot animation choice: none, or a bounce, at ordinals 0 and 1.
/// </summary>
public enum LiftablePlotAnimationType
{
    NONE,
    BOUNCE
}
