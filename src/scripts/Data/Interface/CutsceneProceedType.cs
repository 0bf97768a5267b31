/// <summary>
/// Four modes for how a cutscene step proceeds, with implicit ordinals 0 to 3.
/// </summary>
public enum CutsceneProceedType
{
    AUTOMATIC,
    INSTANT,
    WAIT,
    BRANCHES
}
