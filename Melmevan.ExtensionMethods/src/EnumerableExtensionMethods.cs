using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.ExtensionMethods
{
    /// <summary>
    /// This class contains Extension methods for IEnumerable
    /// </summary>
    public static class EnumerableExtensionMethods
    {
        /// <summary>
        /// Calculates and returns the distance in value between the highest (Max) and smallest (Min) value.
        /// Is always a positive number or zero. It is impossible to get negative values.
        /// </summary>
        /// <typeparam name="T">Any type that implements <see cref="IComparable{T}"/>, </typeparam>
        /// <param name="data"></param>
        /// <returns>Distance in value as double.</returns>
        public static double Delta<T>(this IEnumerable<T> data) where T : struct, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable
        {
            // Materializing once lets the emptiness check, count and conversion below all reuse
            // the same items instead of enumerating a lazy source several times.
            var enumerable = data as IList<T> ?? data.ToList();
            // Empty or single-element input has no spread, so zero is returned rather than letting
            // Max or Min throw on an empty list.
            if (!enumerable.Any() || enumerable.Count() == 1) return 0;
            // get values from Array as an array of doubles.
            var values = new List<double>(enumerable.Select(val => Convert.ToDouble(val)));

            // Calculate the delta
            var max = values.Max();
            var min = values.Min();
            // Max is never below Min, so the result is zero or positive; for example {3, 10, 7}
            // gives 10 - 3 = 7.
            return max - min;
        }

        /// <summary>
        /// Splits IEnumerable in Portions/Chunks with the same length (size)
        /// </summary>
        /// <typeparam name="T">Data type that is enumerable</typeparam>
        /// <param name="xs">IEnumerable</param>
        /// <param name="size">Partition/Chunks size.</param>
        /// <returns>Return an <see cref="IList{T}"/> containing <see cref="IList{T}"/>, which are the chunks of the IEnumerable source.</returns>
        public static IEnumerable<IList<T>> Chunks<T>(this IEnumerable<T> xs, int size)
        {
            // Elements are yielded in groups of exactly size; with 7 items and size 3 this
            // produces [a,b,c] and [d,e,f], and the trailing g is dropped.
            var list = new List<T>(size);
            foreach (var x in xs)
            {
                list.Add(x);
                // If size is zero or negative the count never equals it, so nothing is ever
                // yielded.
                if (list.Count == size)
                {
                    yield return list;
                    // A fresh list is made after each yield so a chunk already handed to the
                    // caller is not changed by later additions.
                    list = new List<T>(size);
                }
            }
        }

        /// <summary>
        /// Splits IEnumerable in Portions/Chunks with the same length (size). If chucks/partitions can not be filled because the enumerable end is reached,
        /// the chunk is still added to the result IEnumerable and will not be discarded. As a result not always all chunks will have the same length!
        /// </summary>
        /// <typeparam name="T">Data type that is enumerable</typeparam>
        /// <param name="xs">IEnumerable</param>
        /// <param name="size">Partition/Chunks size.</param>
        /// <returns>Return an <see cref="IList{T}"/> containing <see cref="IList{T}"/>, which are the chunks of the IEnumerable source.</returns>
        public static IEnumerable<IList<T>> ChunksWithOverflow<T>(this IEnumerable<T> xs, int size)
        {
            // The result is built eagerly, so the whole source is read before the method returns.
            var newList = new List<List<T>>();
            var list = new List<T>(size);
            // Materializing as an array makes Count and ElementAt index access rather than a
            // re-enumeration per step.
            var ts = xs as T[] ?? xs.ToArray();
            for (var i = 0; i < ts.Count(); i++)
            {
                list.Add(ts.ElementAt(i));
                // With 7 items and size 3 the chunks are [a,b,c], [d,e,f] and [g]; an empty source
                // gives no chunks.
                if (list.Count == size)
                {
                    newList.Add(list);
                    list = new List<T>(size);
                }
                else
                {
                    // A partial last chunk is added only on the final element, so a source that
                    // fills its last chunk exactly adds nothing extra here.
                    if (i + 1 == ts.Count())
                    {
                        newList.Add(list);
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Determines whether two sequences are equal disregarding the order of the elements.
        /// </summary>
        /// <typeparam name="T">Type included in the IEnumerables.</typeparam>
        /// <param name="list1">First IEnumerable</param>
        /// <param name="list2">Second IEnumerable</param>
        /// <returns>True if both collections are equal disregarding the order of their elements.</returns>
        public static bool SequenceEqualIgnoringOrder<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
        {
            var cnt = new Dictionary<T, int>();
            return DoCompare(list1, list2, cnt);
        }

        /// <summary>
        /// Determines whether two sequences are equal disregarding the order of the elements.
        /// </summary>
        /// <typeparam name="T">Type included in the IEnumerables.</typeparam>
        /// <param name="list1">First IEnumerable</param>
        /// <param name="list2">Second IEnumerable</param>
        /// <param name="comparer">An Instance of IEqualityComparer comparing the elements of both collections.</param>
        /// <returns>True if both collections are equal disregarding the order of their elements.</returns>
        public static bool SequenceEqualIgnoringOrder<T>(IEnumerable<T> list1, IEnumerable<T> list2, IEqualityComparer<T> comparer)
        {
            var cnt = new Dictionary<T, int>(comparer);
            return DoCompare(list1, list2, cnt);
        }

        /// <summary>
        /// Counts occurrences in list1 and subtracts those in list2, so duplicates must match in
        /// number: {a,a,b} equals {b,a,a} but not {a,b,b}.
        /// </summary>
        private static bool DoCompare<T>(IEnumerable<T> list1, IEnumerable<T> list2, Dictionary<T, int> cnt)
        {
            // Dictionary keys cannot be null, so null elements are counted separately.
            var nullCount = 0;
            foreach (var s in list1)
            {
                var currentValue = s;
                if (currentValue == null)
                {
                    nullCount++;
                }
                else if (cnt.ContainsKey(currentValue))
                {
                    cnt[currentValue]++;
                }
                else
                {
                    cnt.Add(currentValue, 1);
                }
            }

            foreach (var s in list2)
            {
                var currentValue = s;
                if (currentValue == null)
                {
                    nullCount--;
                }
                else if (cnt.ContainsKey(currentValue))
                {
                    cnt[currentValue]--;
                }
                else
                {
                    // An element of list2 that never appeared in list1 ends the comparison at
                    // once.
                    return false;
                }
            }

            // A surplus in either list leaves a nonzero count, e.g. list1 {a,a} and list2 {a}
            // leaves 1.
            return nullCount == 0 && cnt.Values.All(c => c == 0);
        }

        /// <summary>
        /// Extension method that runs an <see cref="Action{T}"/> for each item in an <see cref="IEnumerable{T}"/>
        /// Receives every single item and allows for something to be done. Does put emphasis on nothing is being stored or transformed in some way.
        /// That is, the use of an output <see cref="Action{T}"/> is supported but not mandatory.
        /// </summary>
        /// <typeparam name="T">Enumerable item</typeparam>
        /// <param name="source">Enumerable</param>
        /// <param name="action">Action to perform</param>
        /// <returns>A single item at a time.</returns>
        public static IEnumerable<T> Peek<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Runs lazily: the action fires only as each item is pulled by the consumer, and not
            // at all if the result is never enumerated.
            foreach (var item in source)
            {
                action(item);
                yield return item;
            }
        }

        /// <summary>
        /// This method tries to perform an action by calling Func
        /// </summary>
        /// <typeparam name="TSource">Parameter/Return Type of the Func.</typeparam>
        /// <typeparam name="TResult">Return Type of the IEnumerable.</typeparam>
        /// <param name="source">The source Enumerable</param>
        /// <param name="selector">Calls the selector</param>
        /// <param name="exceptionAction"></param>
        /// <returns></returns>
        public static IEnumerable<TResult> TrySelectMany<TSource, TResult>(
            this IEnumerable<TSource> source,
            Func<TSource, IEnumerable<TResult>> selector,
            Action<Exception> exceptionAction = null)
        {
            // Results are gathered eagerly, so all selector calls and any exception callbacks
            // happen before this method returns.
            var item = new List<TResult>();
            foreach (var s in source)
            {
                try
                {
                    // If the selector throws partway through yielding its sequence, items already
                    // added by AddRange for that element may be kept while the rest are skipped.
                    item.AddRange(selector.Invoke(s));
                }
                catch (Exception ex)
                {
                    // When no callback is given the exception is silently dropped and that element
                    // contributes nothing.
                    if (exceptionAction != null)
                    {
                        exceptionAction(ex);
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Calls an Func for each item in an Enumerable and returns it.
        /// That is, the use of an output <see cref="Action{T}"/> is supported but not mandatory.
        /// Exceptions thrown during the processing of the source IEnumerable will be ignored.
        /// </summary>
        /// <typeparam name="TSource">Type of the incoming object</typeparam>
        /// <typeparam name="TResult">Type of the result.</typeparam>
        /// <param name="source">The Enumerable source</param>
        /// <param name="selector">Method that is called to handle each item.</param>
        /// <returns></returns>
        public static IEnumerable<TResult> TrySelect<TSource, TResult>(
            this IEnumerable<TSource> source,
            Func<TSource, TResult> selector,
            Action<Exception> exceptionAction = null)
        {
            foreach (var item in source)
            {
                // The result is stored in locals because C# does not allow yield return inside a
                // try that has a catch clause.
                TResult processedItem = default(TResult);
                var itemIsProcessed = false;
                try
                {
                    processedItem = selector(item);
                    itemIsProcessed = true;
                }
                catch (Exception ex)
                {
                    exceptionAction?.Invoke(ex);
                }
                
                // An element whose selector threw is skipped, not replaced by default(TResult).
                if (itemIsProcessed)
                {
                    yield return processedItem;
                }
            }
        }
        
        /// <summary>
        /// Calls an Func for each item in an Enumerable and returns it.
        /// That is, the use of an output <see cref="Action{T}"/> is supported but not mandatory.
        /// Exceptions thrown during the processing of the source IEnumerable of type TException
        /// will be ignored and reported to the exceptionAction delegate. Elements throwing exceptions
        /// of another type are not ignored and will be propagated as usual.
        /// </summary>
        /// <typeparam name="TSource">Type of the incoming object</typeparam>
        /// <typeparam name="TResult">Type of the result.</typeparam>
        /// <param name="source">The Enumerable source</param>
        /// <param name="selector">Method that is called to handle each item.</param>
        /// <param name="exceptionAction">Action that is called when the selector raises a TException exception.</param>
        /// <returns></returns>
        public static IEnumerable<TResult> TrySelect<TSource, TResult, TException>(
            this IEnumerable<TSource> source,
            Func<TSource, TResult> selector,
            Action<TSource, TException> exceptionAction)
            where TException : Exception
        {
            foreach (var item in source)
            {
                TResult processedItem = default(TResult);
                var itemIsProcessed = false;
                try
                {
                    processedItem = selector(item);
                    itemIsProcessed = true;
                }
                catch (TException ex)
                {
                    // Only TException is caught here; any other exception leaves the loop and ends
                    // enumeration for the caller.
                    exceptionAction(item, ex);
                }

                if (itemIsProcessed)
                {
                    yield return processedItem;
                }
            }
        }

        /// <summary>
        /// Remove consecutive duplicated entries. Performs a <see cref="EqualityComparer{T}.Default"/> for type comparison. If there's a need to use a <see cref="IEqualityComparer{T}"/>
        /// use the <see cref="IEnumerable{T}.Distinct(System.Collections.Generic.IEqualityComparer{T})"/> extension method instead.
        /// </summary>
        /// <typeparam name="T">Generic item that will partake of the enumerable list.</typeparam>
        /// <param name="source">The enumerable</param>
        /// <returns>A brand new list without the removed entries.</returns>
        public static IEnumerable<T> WithoutConsecutiveDuplicates<T>(
            this IEnumerable<T> source
            )
        {
            // The argument check sits outside the iterator so a null source throws immediately
            // instead of on first enumeration.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return WithoutConsecutiveDuplicatesImpl(source);
        }

        private static IEnumerable<T> WithoutConsecutiveDuplicatesImpl<T>(
            this IEnumerable<T> source)
        {
            // One-element arrays let the Where lambda see the values updated by the loop after
            // each yield.
            var isFirst = new[] { true };
            var last = new[] { default(T) };

            // Where is lazy, so each item is tested against the last emitted item only when
            // pulled; {1,1,2,1} yields 1,2,1.
            var enumerator = source.Where(item => isFirst[0] || !object.Equals(item, last[0])).GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    yield return item;
                    // isFirst ensures the first element is always emitted even if it equals
                    // default(T).
                    isFirst[0] = false;
                    last[0] = item;
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Transforms an IEnumerable into a comma delimited string enclosing quotes
        /// </summary>
        public static string ToQuotedElements<T>(this IEnumerable<T> source)
        {
            // Checked before the deferred Impl so a null source fails here with the parameter
            // name.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return ToQuotedElementsImpl(source);
        }

        private static string ToQuotedElementsImpl<T>(this IEnumerable<T> source)
        {
            // For {1, null, 3} this yields "'1', <null>, '3'"; an empty source gives an empty
            // string.
            return String.Join(", ", source
                .Select(e => e != null ? String.Format("'{0}'", e) : "<null>"));
        }

        /// <summary>
        /// Calculates the mode of a sample dataset. Does not account for samples being equal, meaning that even if the dataset has multiple possible modes, this always returns just one of them.
        /// Use with caution - this is probably only useful when you're sure the data is not duplicated (like, in a Cartesian product).
        /// </summary>
        public static T ModeIgnoringUniqueness<T>(this IEnumerable<T> source)
        {
            // Among tied groups, OrderByDescending is stable, so the value whose group was first
            // formed in source order wins; an empty source makes First throw.
            var mostCommonValue = source
                .GroupBy(v => v)
                .OrderByDescending(g => g.Count())
                .First();

            return
                mostCommonValue
                .Key;
        }

        /// <summary>
        /// Calculates the mode of a sample dataset.
        /// </summary>
        public static T ModeWithUniqueCheck<T>(this IEnumerable<T> source)
        {
            var asList = source as IList<T> ?? source.ToList();

            // Counts how many values share each occurrence count, highest count first; for
            // {1,1,2,2,3} that is [2,1], meaning two values tie for the top.
            var numberOfOccurencesPerUniqueValue =
                asList.GroupBy(v => v)
                    .Select(g => g.Count())
                    .OrderByDescending(v => v)
                    .GroupBy(v => v)
                    .OrderByDescending(g => g.Key)
                    .Select(v => v.Count()).ToList();

            // More than one value at the top count means several modes, so no single answer is
            // returned.
            if (numberOfOccurencesPerUniqueValue.First() > 1)
            {
                throw new Exception("Unable to calculate the mode of a dataset that has multiple modes. If you don't care about which mode is returned, try using .ModeIgnoringUniqueness() instead.");
            }

            // Passing the materialized list avoids enumerating a lazy source a second time.
            return asList.ModeIgnoringUniqueness();
        }

        /// <summary>
        /// Calculates the median of some data by projecting a value out of T using a selector function.
        /// </summary>
        public static double? Median<TColl, TValue>(this IEnumerable<TColl> source, Func<TColl, TValue> selector)
        {
            return source.Select(selector).Median();
        }

        /// <summary>
        /// Calculates the median of the given dataset.
        /// </summary>
        public static double? Median<T>(this IEnumerable<T> source)
        {
            T[] originalData = source as T[] ?? source.ToArray();

            // Filter out nulls in nullable enumerables
            if (Nullable.GetUnderlyingType(typeof(T)) != null)
            {
                originalData = originalData.Where(x => x != null).ToArray();
            }

            int count = originalData.Count();
            if (count == 0)
            {
                // Returning null signals that there were no usable values, unlike zero which is a
                // valid median.
                return null;
            }
            source = originalData.OrderBy(n => n);

            int middleIndex = count / 2;
            // Even counts average the two middle values: {1,3,5,7} gives (3+5)/2 = 4; odd {1,3,5}
            // gives 3.
            if (count % 2 == 0)
            {
                return (Convert.ToDouble(source.ElementAt(middleIndex - 1)) + Convert.ToDouble(source.ElementAt(middleIndex))) / 2;
            }
            else
            {
                return Convert.ToDouble(source.ElementAt(middleIndex));
            }
        }
        /// <summary>
        /// Returns the supplied fallback instead of default(T) when the index is negative or past
        /// the end.
        /// </summary>
        public static T ElementAtOrDefault<T>(this IEnumerable<T> source, int index, T @default)
        {
            var list = source as T[] ?? source.ToArray();
            return 0 <= index && index < list.Length ? list[index] : @default;
        }
        
        public static TProperty[] Property<TItem, TProperty>(
            this IEnumerable<TItem> source,
            Func<TItem, TProperty> selector
            ) => source.Select(selector).ToArray();
    }
}
