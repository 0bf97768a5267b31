/// <summary>
/// Nine routine AI step kinds, from IDLE at ordinal 0 through DEACTIVATE at 8.
/// </summary>
public enum RoutineAIStepType
{
    IDLE,

    FLIP,

    MOVE,

    ANIMATION,

    FLAG,

    INTERACT,

    EXIT_BUILDING,

    FADE,

    DEACTIVATE
}
