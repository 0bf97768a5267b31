// Stand-in for Vexe.Runtime.Extensions (VFW): the collection extensions the tile classes call.
using System.Collections.Generic;

namespace Vexe.Runtime.Extensions
{
	public static class EnumerableExtensions
	{
		// A random element (UnityEngine.Random), or default when empty.
		public static T Random<T>(this IList<T> list) => list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
		public static List<T> ToList<T>(this IEnumerable<T> source) => new List<T>(source);
	}
}
