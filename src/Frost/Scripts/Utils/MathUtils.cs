/// <summary>
/// Wraps integers into an inclusive range and compares two floats using the operator an enum
/// selects.
/// </summary>
public static class MathUtils
{
	// wraps value into min..max, both inclusive
	public static int Wrap(int value, int min, int max)
	{
		// Example: Wrap(12, 1, 10) gives 1 + NormalizeInt(11, 10) = 2, and Wrap(0, 1, 10) gives 1
		// + NormalizeInt(-1, 10) = 10.
		return min + NormalizeInt(value - min, max - min + 1);
	}

	// value modulo range, never negative
	public static int NormalizeInt(int value, int range)
	{
		if (range <= 0) { return 0; }
		// In C#, % keeps the sign of value, so adding range lifts the result into 0..range-1: -3 %
		// 5 = -3, then (-3 + 5) % 5 = 2.
		return ((value % range) + range) % range;
	}

	public static bool CompareNumbers(NumberComparisonType comparison, float a, float b)
	{
		switch (comparison)
		{
			case NumberComparisonType.EQUAL_TO: return a == b;
			case NumberComparisonType.LESS_THAN: return a < b;
			case NumberComparisonType.LESS_THEN_OR_EQUAL_TO: return a <= b;
			case NumberComparisonType.GREATER_THAN: return a > b;
			case NumberComparisonType.GREATER_THAN_OR_EQUAL_TO: return a >= b;
		}
		// An enum value with no case here returns false.
		return false;
	}
}
