using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public static class CheckReportHelpers
    {
        /// <summary>
        /// Groups in first-appearance order, skips the group's count from the dictionary (0 when
        /// absent or no dictionary is given), then takes up to numberOfItems; e.g. keys A,A,A,B,B
        /// with 2 items and skip {A:1} yield A's 2nd and 3rd items, then both B items.
        /// </summary>
        public static IEnumerable<T> TakeNumberOfItemsPerGroup<T,TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector, int numberOfItems, Dictionary<TKey, int> skipNumberForGroups = null)
        {
            var groupsByKey = items.GroupBy(keySelector);

            var itemsPerGroup = new List<T>();

            foreach (var group in groupsByKey)
            {
                var skip = 0;
                if (skipNumberForGroups != null && skipNumberForGroups.ContainsKey(group.Key))
                {
                    skip = skipNumberForGroups[group.Key];
                }
                itemsPerGroup = itemsPerGroup.Concat(group.Skip(skip).Take(numberOfItems)).ToList();
            }

            return itemsPerGroup;
        }

        public static int CalculatePageIndex(int currentPage, int oldPageSize, int newPageSize)
        {
            if (newPageSize <= 0) return 1;
            // Maps the first item of the current page to its page under the new size: page 3 at
            // size 10 starts at item 20, and 20 / 25 + 1 = 1 for size 25. A new size of 0 or less
            // gives page 1.
            return (currentPage - 1) * oldPageSize / newPageSize + 1;
        }
    }
}
