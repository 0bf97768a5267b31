public enum WorldBehaviorConditionsType
{
    ALL,
    PLAYER,
    CHARACTERS
}
