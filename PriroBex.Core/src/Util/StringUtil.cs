/*
 * Compares two string lists ignoring order, treating null and empty as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.Util
{
    public static class StringUtil
    {
        public static bool ListEquals(List<string> list1, List<string> list2)
        {
            if ((list1 == null || list1.Count == 0) && (list2 == null || list2.Count == 0))
            {
                return true;
            }

            if (list1 == null || list1.Count == 0 || list2 == null || list2.Count == 0)
            {
                return false;
            }
            
            // Both lists are sorted ordinally and compared item by item, so counts matter: a,b,a
            // equals a,a,b, but a,b does not equal a,a,b.
            return list1.Count == list2.Count
                && list1.OrderBy(s => s, StringComparer.Ordinal).SequenceEqual(list2.OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
