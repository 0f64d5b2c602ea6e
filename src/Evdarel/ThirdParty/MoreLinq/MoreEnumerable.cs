using System;
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.ThirdParty.MoreLinq
{
    public static class MoreEnumerable
    {
        /// <summary>
        /// Counts how many of the given flags equal compare.
        /// </summary>
        public static int BoolCount(bool compare, params bool[] values)
        {
            return BoolCount(values, compare);
        }

        public static int BoolCount(this bool[] values, bool compare)
        {
            return values.Count(v => v == compare);
        }

        /// <summary>
        /// Searches for a value in the IEnumerable via a predicate and return its index.
        /// </summary>
        /// <param name="source">IEnumerable</param>
        /// <param name="matchCondition">predicate</param>
        /// <returns>Index of matched value. -1 for no match</returns>
        public static int IndexOf<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> matchCondition)
        {
            // Enumerates the source once and stops at the first match, so later elements are never
            // evaluated.
            int returnValue = 0;
            foreach (var element in source)
            {
                if (matchCondition(element))
                {
                    return returnValue;
                }
                returnValue++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the maximal element of the given sequence, based on
        /// the given projection.
        /// </summary>
        /// <remarks>
        /// If more than one element has the maximal projected value, the first
        /// one encountered will be returned.
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <returns>The maximal element, according to the projection.</returns>
        public static TSource MaxBy<TSource,TKey>
            (this IEnumerable<TSource> source, Func<TSource,TKey> selector)
        {
            return source.MaxBy(selector, null);
        }

        public static TSource MaxBy<TSource,TKey>
            (this IEnumerable<TSource> source, Func<TSource,TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException(typeof(TSource).Name);
            if (selector == null) throw new ArgumentNullException(typeof(Func<TSource,TKey>).Name);
            // A null comparer falls back to the default ordering of TKey.
            comparer = comparer ?? Comparer<TKey>.Default;

            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence throws instead of returning default.
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var max = sourceIterator.Current;
                var maxKey = selector(max);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // The strict comparison keeps the first element when keys tie.
                    if (comparer.Compare(candidateProjected, maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Returns the minimal element of the given sequence, based on
        /// the given projection.
        /// </summary>
        /// <remarks>
        /// If more than one element has the minimal projected value, the first
        /// one encountered will be returned.
        /// </remarks>
        /// <typeparam name="TSource">Type of the source sequence</typeparam>
        /// <typeparam name="TKey">Type of the projected element</typeparam>
        /// <param name="source">Source sequence</param>
        /// <param name="selector">Selector to use to pick the results to compare</param>
        /// <returns>The minimal element, according to the projection.</returns>
        public static TSource MinBy<TSource, TKey>
            (this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MinBy(selector, null);
        }

        public static TSource MinBy<TSource,TKey>
            (this IEnumerable<TSource> source, Func<TSource,TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null) throw new ArgumentNullException(typeof(TSource).Name);
            if (selector == null) throw new ArgumentNullException(typeof(Func<TSource,TKey>).Name);
            comparer = comparer ?? Comparer<TKey>.Default;

            using (var sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                var min = sourceIterator.Current;
                var minKey = selector(min);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // The strict comparison keeps the first element when keys tie.
                    if (comparer.Compare(candidateProjected, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }

    }
}
