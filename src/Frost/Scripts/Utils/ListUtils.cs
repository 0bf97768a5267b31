/*
 * Generic list helpers: shallow copies of a list or of a dictionary's keys, a list of the indexes
 * 0 to Count-1, and an append that skips items already present.
 */
using System.Collections.Generic;

public static class ListUtils
{
	public static List<T> CopyList<T>(List<T> list)
	{
		return new List<T>(list);
	}

	public static List<int> GetIndexList<T>(List<T> list)
	{
		List<int> indexes = new List<int>();
		for (int i = 0; i < list.Count; i++)
		{
			indexes.Add(i);
		}
		return indexes;
	}

	public static List<K> DictionaryKeysToList<K, V>(Dictionary<K, V> dictionary)
	{
		return new List<K>(dictionary.Keys);
	}

	/// <summary>
	/// Contains is a linear scan, so each add costs O(n); a repeat inside items is skipped too,
	/// because its first copy has already been added.
	/// </summary>
	public static void AddRangeUnique<T>(this List<T> list, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}
	}
}
