// Stand-in for JM.LinqFaster (allocation-free LINQ-style helpers): only the List<T> methods that
// QuestModule calls, written from those calls.
using System;
using System.Collections.Generic;

namespace JM.LinqFaster
{
    public static class LinqFaster
    {
        /// <summary>First item that matches; throws when none does, as LINQ's First.</summary>
        public static T FirstF<T>(this List<T> source, Func<T, bool> predicate)
        {
            for (int i = 0; i < source.Count; i++)
            {
                if (predicate(source[i]))
                {
                    return source[i];
                }
            }
            throw new InvalidOperationException("No element matches the predicate");
        }

        public static T FirstOrDefaultF<T>(this List<T> source, Func<T, bool> predicate)
        {
            for (int i = 0; i < source.Count; i++)
            {
                if (predicate(source[i]))
                {
                    return source[i];
                }
            }
            return default(T);
        }

        public static bool AnyF<T>(this List<T> source, Func<T, bool> predicate)
        {
            for (int i = 0; i < source.Count; i++)
            {
                if (predicate(source[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
