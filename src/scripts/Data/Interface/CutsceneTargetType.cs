/// <summary>
/// Four kinds of cutscene target: player, character, transform or position.
/// </summary>
public enum CutsceneTargetType
{
    PLAYER,
    CHARACTER,
    TRANSFORM,
    POSITION
}
