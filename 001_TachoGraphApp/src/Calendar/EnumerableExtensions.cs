/*
 * Adds a ForEach extension that runs an action on every item of any sequence, in enumeration
 * order.
 */
using System;
using System.Collections.Generic;

namespace TachoGraphApp.Calendar
{
        public static class EnumerableExtensions
        {
            public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
            {
                foreach (T item in enumeration)
                {
                    action(item);
                }
            }
        }
}
