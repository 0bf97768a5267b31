/// <summary>
/// Stare targets: player, character or transform; unlike CutsceneTargetType, it has no position.
/// </summary>
public enum StareAITargetType
{
    PLAYER,
    CHARACTER,
    TRANSFORM
}
