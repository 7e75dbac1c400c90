/*
 * SortedList that accepts repeated keys because its comparer never returns 0: equal keys compare
 * as -1, so Add inserts a second entry instead of throwing for a duplicate key.
 */
using System;
using System.Collections.Generic;

namespace Norlelia.Common.Collections
{
    public class SortedListWithSameKeys<TKey, TValue> : SortedList<TKey, TValue> where TKey : IComparable
    {
		private static readonly IComparer<TKey> _comparer = new DuplicateKeyComparer<TKey>();
		public SortedListWithSameKeys() : base(_comparer) { }

		private class DuplicateKeyComparer<TComparable> : IComparer<TComparable> where TComparable : IComparable
		{
			public int Compare(TComparable x, TComparable y)
			{
				if (x == null)
				{
					return -1;
				}

				if (y == null)
				{
					return 1;
				}

				int result = x.CompareTo(y);

				// Reporting equality as -1 is what keeps duplicates apart.
				if (result == 0)
				{
					return -1;
				}

				return result;
			}
		}
	}
}
