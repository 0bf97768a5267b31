/// <summary>
/// Five numeric comparison kinds, from EQUAL_TO through GREATER_THAN_OR_EQUAL_TO.
/// </summary>
public enum NumberComparisonType
{
    EQUAL_TO,
    LESS_THAN,
    LESS_THEN_OR_EQUAL_TO,
    GREATER_THAN,
    GREATER_THAN_OR_EQUAL_TO
}
