/*
 * String helpers: empty checks, invariant-culture parsing of string arrays into ints or floats,
 * and simple English article and plural forms.
 */
using System.Collections.Generic;
using System.Globalization;

public static class StringUtils
{
	public static bool IsEmpty(string value)
	{
		return string.IsNullOrEmpty(value);
	}

	// skipInvalid: leave out values that are not numbers (else they count as 0)
	public static int[] ParseIntValue(string[] values, bool skipInvalid)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < values.Length; i++)
		{
			int value;
			// Example: {"3", "x"} gives [3] when skipInvalid is true and [3, 0] when it is false,
			// because a failed TryParse leaves value at 0. Trim lets " 7 " parse.
			if (int.TryParse(values[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || !skipInvalid)
			{
				result.Add(value);
			}
		}
		return result.ToArray();
	}

	public static float[] ParseFloatValue(string[] values)
	{
		float[] result = new float[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			// A failed parse leaves 0 in result[i], so the output is always as long as the input.
			float.TryParse(values[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]);
		}
		return result;
	}

	// "apple" -> "an apple"
	public static string Anize(string word)
	{
		if (IsEmpty(word)) { return word; }
		// Only the first character is tested, against vowels of either case.
		return ("aeiouAEIOU".IndexOf(word[0]) >= 0 ? "an " : "a ") + word;
	}

	public static string Pluralize(string word, int count)
	{
		if (count == 1 || IsEmpty(word)) { return word; }
		// Any count except 1, including 0, takes a plural. Example: "box" with count 2 gives
		// "boxes".
		if (word.EndsWith("s") || word.EndsWith("x") || word.EndsWith("ch") || word.EndsWith("sh")) { return word + "es"; }
		// A y after a consonant becomes ies ("berry" gives "berries"); a y after a vowel falls
		// through to a plain s ("key" gives "keys").
		if (word.EndsWith("y") && word.Length > 1 && "aeiou".IndexOf(word[word.Length - 2]) < 0) { return word.Substring(0, word.Length - 1) + "ies"; }
		return word + "s";
	}
}
