using System.Globalization;

namespace Frost
{
	public static class StringExtensions
	{
		// a number that does not parse counts as 0
		public static int ParseIntValue(this string value)
		{
			int result;
			int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
			return result;
		}
	}
}
