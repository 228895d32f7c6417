/*
 * Provides LINQ-style selection helpers and name-formatting string helpers. MaxBy and MinBy walk a
 * sequence once, keeping the first element and replacing it only when a later key compares
 * strictly greater or smaller. Ties therefore keep the earliest element. The overloads without a
 * comparer fall back to Comparer<TKey>.Default. ToUpperFirstLetter lowercases a string and then
 * capitalises word starts, and CleanUp collapses repeated apostrophes and spaces.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace AlmeVel.Core
{
    public static class Extensions
    {
        /// <summary>
        /// Return the element with the biggest key.
        /// </summary>                
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MaxBy<TSource, TKey>(source, selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Return the element with the biggest key.
        /// </summary>                
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                // An empty sequence has no largest element, so the method throws rather than
                // returning a default.
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource current = enumerator.Current;
                TKey key = selector(current);
                while (enumerator.MoveNext())
                {
                    TSource item = enumerator.Current;
                    TKey key2 = selector(item);
                    // The comparison is strictly greater, so on equal keys the earlier element
                    // stays: keys 5, 7, 7 return the first 7.
                    if (comparer.Compare(key2, key) > 0)
                    {
                        current = item;
                        key = key2;
                    }
                }
                return current;
            }
        }

        /// <summary>
        /// Return the element with the minimum key.
        /// </summary>        
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return MinBy<TSource, TKey>(source, selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Return the element with the minimum key.
        /// </summary>
        public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            using (IEnumerator<TSource> enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource current = enumerator.Current;
                TKey key = selector(current);
                while (enumerator.MoveNext())
                {
                    TSource item = enumerator.Current;
                    TKey key2 = selector(item);
                    // The comparison is strictly less, so keys 3, 1, 1 return the first 1.
                    if (comparer.Compare(key2, key) < 0)
                    {
                        current = item;
                        key = key2;
                    }
                }
                return current;
            }
        }

        public static string ToUpperFirstLetter(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Lowercasing first means only the positions chosen below end up upper case. For
            // example, "jEAN-paul" becomes "Jean-Paul".
            char[] array = str.ToLower().ToArray();

            for (int i = 0; i < array.Length; i++)
            {
                // Capitalises the first character and any character after a space or hyphen. It
                // also capitalises the third character when the second is an apostrophe after an
                // upper-case first letter, so "o'neal" becomes "O'Neal".
                if (i == 0 || array[i - 1] == ' ' || array[i - 1] == '-' || (i == 2 && char.IsUpper(array[i - 2]) && array[i - 1] == '\'')) // e.g. O'NEAL
                    array[i] = char.ToUpper(array[i]);
            }

            return new string(array);
        }

        public static string CleanUp(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            // Loops because one Replace pass can leave doubles behind: three apostrophes become
            // two after one pass, then one after the next.
            while (str.Contains("''"))
                str = str.Replace("''", "'");

            // The same loop for spaces turns a run of any length into a single space. No trimming
            // is done.
            while (str.Contains("  "))
                str = str.Replace("  ", " ");

            return str;
        }
    }
}
