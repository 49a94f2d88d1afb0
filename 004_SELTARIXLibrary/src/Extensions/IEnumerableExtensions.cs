/*
 * Extension and helper methods over sequences and queries: indexing, chunking, distinct-by-key,
 * min/max by key, running totals, adjacent pairs, count tests, multi-way zip, endless generators
 * and depth-first flattening of trees or parent chains. Most IEnumerable versions are lazy
 * iterators that read the source only as the caller pulls items. The IQueryable versions hand work
 * to the query provider through OrderBy, Take and Count. The public Flatten and FlattenAncestors
 * overloads all lead to a shared recursive walker, which uses one HashSet per enumeration to spot
 * a node seen before and a FlattenCyclicOption to decide what happens then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace SELTARIX.Library.Extensions
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// The Flatten overloads that take no option use this, so by default any node reached a
        /// second time raises CyclicNodeException.
        /// </summary>
        const FlattenCyclicOption defaultFlattenCyclicOption = FlattenCyclicOption.Throw;

        /// <summary>
        /// Each item is paired with its zero-based position, for example "a","b" gives
        /// ("a",0),("b",1).
        /// </summary>
        public static IEnumerable<(T value, int index)> WithIndex<T>(this IEnumerable<T> source)
            => source.Select((item, index) => (item, index));

        /// <summary>
        /// Where keeps only the items at positions 0, chunkSize, 2*chunkSize..., and each one
        /// becomes the start of a chunk built with Skip(i*chunkSize).Take(chunkSize). For example,
        /// 7 items with chunkSize 3 give starts 0,3,6 and chunks [0..2],[3..5],[6]. Each chunk
        /// enumerates the source again on its own when it is read.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int chunkSize)
            => source.Where((x, i) => i % chunkSize == 0)
                .Select((x, i) => source.Skip(i * chunkSize).Take(chunkSize));

        /// <summary>
        /// Lazily yields the first element seen for each key and keeps the source order. Later
        /// elements whose key is already in the set are dropped, so for keys a,b,a only the first
        /// a-element and the b-element come out.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
        }
        /// <summary>
        /// The key selector is a Func, not an Expression, so GroupBy resolves to the in-memory
        /// Enumerable version and the grouping runs on the client. Each group keeps its first
        /// element, and groups come out in order of first key appearance.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IQueryable<TSource> source, Func<TSource, TKey> keySelector)
             => source.GroupBy(keySelector, (k, l) => l.First());

        /// <summary>
        /// The provider sorts ascending by the key and takes the first row, or default when the
        /// query is empty.
        /// </summary>
        public static TSource MinElementOrDefault<TSource, TKey>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector)
            => source.OrderBy(keySelector).FirstOrDefault();

        public static TSource MinElement<TSource, TKey>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector)
           => source.OrderBy(keySelector).First();

        /// <summary>
        /// Uses the key type's default comparer.
        /// </summary>
        public static TSource MinElement<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
            => source.MinElement(keySelector, Comparer<TKey>.Default);

        /// <summary>
        /// Throws when the sequence is empty. Otherwise the enumerator is already on the first
        /// element when it is handed to minElement, which scans the rest.
        /// </summary>
        public static TSource MinElement<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            using var sourceEnumerator = source.GetEnumerator();
            if (!sourceEnumerator.MoveNext())
                throw new InvalidOperationException("no such element");
            return minElement(sourceEnumerator, keySelector, comparer);
        }

        public static TSource MinElementOrDefault<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
            => source.MinElementOrDefault(keySelector, Comparer<TKey>.Default);

        /// <summary>
        /// Same as MinElement, except that an empty sequence returns default(TSource) instead of
        /// throwing.
        /// </summary>
        public static TSource MinElementOrDefault<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            using var sourceEnumerator = source.GetEnumerator();
            if (!sourceEnumerator.MoveNext())
                return default;
            return minElement(sourceEnumerator, keySelector, comparer);
        }

        /// <summary>
        /// The provider sorts descending by the key and takes the first row, or default when the
        /// query is empty.
        /// </summary>
        public static TSource MaxElementOrDefault<TSource, TKey>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector)
            => source.OrderByDescending(keySelector).FirstOrDefault();

        public static TSource MaxElement<TSource, TKey>(this IQueryable<TSource> source, System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector)
            => source.OrderByDescending(keySelector).First();

        public static TSource MaxElement<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
            => source.MaxElement(keySelector, Comparer<TKey>.Default);

        /// <summary>
        /// Throws when the sequence is empty. Otherwise the enumerator is already on the first
        /// element when it is handed to maxElement.
        /// </summary>
        public static TSource MaxElement<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            using var sourceEnumerator = source.GetEnumerator();
            if (!sourceEnumerator.MoveNext())
                throw new InvalidOperationException("no such element");
            return maxElement(sourceEnumerator, keySelector, comparer);
        }

        public static TSource MaxElementOrDefault<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
            => source.MaxElementOrDefault(keySelector, Comparer<TKey>.Default);

        /// <summary>
        /// Same as MaxElement, except that an empty sequence returns default(TSource).
        /// </summary>
        public static TSource MaxElementOrDefault<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            using var sourceEnumerator = source.GetEnumerator();
            if (!sourceEnumerator.MoveNext())
                return default;
            return maxElement(sourceEnumerator, keySelector, comparer);
        }

        /// <summary>
        /// Lazily wraps the sequence: frontValue first, then every item, then value. For example,
        /// {2,3} with 1 and 4 gives 1,2,3,4.
        /// </summary>
        public static IEnumerable<T> ConcatValue<T>(this IEnumerable<T> values, T frontValue, T value)
        {
            yield return frontValue;
            foreach (var item in values)
                yield return item;
            yield return value;
        }

        public static IEnumerable<T> ConcatValue<T>(this IEnumerable<T> values, T value)
        {
            foreach (var item in values)
                yield return item;
            yield return value;
        }

        public static IEnumerable<T> ConcatValueFront<T>(this IEnumerable<T> values, T frontValue)
        {
            yield return frontValue;
            foreach (var item in values)
                yield return item;
        }

        /// <summary>
        /// Flattens one level of nesting, for example {{1,2},{3}} gives 1,2,3.
        /// </summary>
        public static IEnumerable<T> SelectMany<T>(this IEnumerable<IEnumerable<T>> values)
            => values.SelectMany(a => a);

        /// <summary>
        /// Concatenates the items with nothing between them. An empty sequence returns null instead
        /// of an empty string, because the first MoveNext fails before the StringBuilder is made.
        /// </summary>
        public static string DelimitWith<T>(this IEnumerable<T> values)
        {
            using var enumerator = values.GetEnumerator();
            if (!enumerator.MoveNext())
                return null;

            var sb = new StringBuilder();
            do
                sb.Append(enumerator.Current);
            while (enumerator.MoveNext());
            return sb.ToString();
        }

        /// <summary>
        /// A null separator falls back to the plain join above, which gives null for an empty
        /// sequence. With a separator, string.Join gives "" for an empty sequence.
        /// </summary>
        public static string DelimitWith<T>(this IEnumerable<T> values, string separator)
            => separator is null ? values.DelimitWith() : string.Join(separator, values);

        /// <summary>
        /// The seed is yielded before any item, so n items give n+1 results. For example, {1,2,3}
        /// with seed 0 and addition gives 0,1,3,6.
        /// </summary>
        public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, TAccumulate seed, Func<TAccumulate, TSource, TAccumulate> func)
        {
            yield return seed;
            foreach (var item in source)
            {
                seed = func(seed, item);
                yield return seed;
            }
        }

        /// <summary>
        /// The first element is used as the seed and is yielded unchanged. For example, {1,2,3}
        /// with addition gives 1,3,6, and an empty source gives nothing.
        /// </summary>
        public static IEnumerable<TSource> Scan<TSource>(this IEnumerable<TSource> source, Func<TSource, TSource, TSource> func)
        {
            using var enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
                yield break;

            var seed = enumerator.Current;
            yield return seed;
            while (enumerator.MoveNext())
            {
                seed = func(seed, enumerator.Current);
                yield return seed;
            }
        }

        /// <summary>
        /// Applies the selector to each overlapping pair (previous, current). For example, {1,4,9}
        /// with (a,b)=&gt;b-a gives 3,5. A source with fewer than two elements yields nothing.
        /// </summary>
        public static IEnumerable<TResult> SelectAdjacent<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TResult> selector)
        {
            using var enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
                yield break;

            var left = enumerator.Current;
            while (enumerator.MoveNext())
            {
                var right = enumerator.Current;
                yield return selector(left, right);
                left = right;
            }
        }

        public static HashSet<TSource> ToHashSet<TSource>(this IEnumerable<TSource> source)
            => source.ToHashSet(EqualityComparer<TSource>.Default);

        /// <summary>
        /// A null comparer falls back to the default equality comparer, and duplicates are merged
        /// by that comparer.
        /// </summary>
        public static HashSet<TSource> ToHashSet<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            return new HashSet<TSource>(source, comparer ?? EqualityComparer<TSource>.Default);
        }

        /// <summary>
        /// Like WithIndex, but the position is the Key of a KeyValuePair and the item is its Value.
        /// </summary>
        public static IEnumerable<KeyValuePair<int, TSource>> Index<TSource>(this IEnumerable<TSource> source)
           => source.Select((v, i) => new KeyValuePair<int, TSource>(i, v));

        /// <summary>
        /// Depth-first, pre-order walk from a single node, using the default Throw handling for
        /// repeated nodes. The predicate, when given, prunes a node together with its whole
        /// subtree.
        /// </summary>
        public static IEnumerable<TSource> Flatten<TSource>(
            this TSource root,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
            => Flatten(root, defaultFlattenCyclicOption, selector, predicate);

        /// <summary>
        /// Walks each root in turn with one shared seen-set, so a node reachable from two roots
        /// counts as a repeat and, under Throw, raises an exception.
        /// </summary>
        public static IEnumerable<TSource> Flatten<TSource>(
            this IEnumerable<TSource> root,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
            => Flatten(root, defaultFlattenCyclicOption, selector, predicate);

        /// <summary>
        /// Uses the Distinct option, so a node already yielded is skipped along with its subtree
        /// and cycles end quietly.
        /// </summary>
        public static IEnumerable<TSource> FlattenDistinct<TSource>(
            TSource root,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
            => Flatten(root, FlattenCyclicOption.Distinct, selector, predicate);

        public static IEnumerable<TSource> FlattenDistinct<TSource>(
            this IEnumerable<TSource> root,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
            => Flatten(root, FlattenCyclicOption.Distinct, selector, predicate);

        /// <summary>
        /// The set is created inside the iterator body, so each enumeration starts with a fresh
        /// one. Ignore leaves it null, so repeats are not tracked and a cycle keeps producing
        /// nodes.
        /// </summary>
        public static IEnumerable<TSource> Flatten<TSource>(
            TSource root,
            FlattenCyclicOption option,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
        {
            var referenceSet = option == FlattenCyclicOption.Ignore ? null : new HashSet<TSource>(getEqualityComparer<TSource>());
            foreach (var item in flatten(root, selector, referenceSet, predicate, option))
                yield return item;
        }

        /// <summary>
        /// The one seen-set is shared by every root's walk, so uniqueness and cycle checks span the
        /// whole forest, not each tree.
        /// </summary>
        public static IEnumerable<TSource> Flatten<TSource>(
            this IEnumerable<TSource> root,
            FlattenCyclicOption option,
            Func<TSource, IEnumerable<TSource>> selector,
            Func<TSource, bool> predicate = null)
        {
            var referenceSet = option == FlattenCyclicOption.Ignore ? null : new HashSet<TSource>(getEqualityComparer<TSource>());
            foreach (var item in root.SelectMany(n => flatten(n, selector, referenceSet, predicate, option)))
                yield return item;
        }

        /// <summary>
        /// Maps the bool to Throw when true and to Ignore when false.
        /// </summary>
        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent,
            bool throwIfCyclic)
            => FlattenAncestors(root, parent, throwIfCyclic ? FlattenCyclicOption.Throw : FlattenCyclicOption.Ignore);

        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent,
            Func<TSource, bool> predicate,
            bool throwIfCyclic)
            => FlattenAncestors(root, parent, predicate, throwIfCyclic ? FlattenCyclicOption.Throw : FlattenCyclicOption.Ignore);

        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent)
            => FlattenAncestors(root, parent, FlattenCyclicOption.Throw);

        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent,
            Func<TSource, bool> predicate)
            => FlattenAncestors(root, parent, predicate, FlattenCyclicOption.Throw);

        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent,
            FlattenCyclicOption option)
            => FlattenAncestors(root, parent, null, option);

        /// <summary>
        /// Yields root, then parent(root), and so on until the node is null or the predicate
        /// rejects it. The node that fails the predicate is not yielded.
        /// </summary>
        public static IEnumerable<TSource> FlattenAncestors<TSource>(
            TSource root,
            Func<TSource, TSource> parent,
            Func<TSource, bool> predicate,
            FlattenCyclicOption option)
        {
            var referenceSet = option == FlattenCyclicOption.Ignore ? null : new HashSet<TSource>(getEqualityComparer<TSource>());
            while (root != null && (predicate is null || predicate(root)))
            {
                // Add returns false when the node was seen before, which means the parent chain
                // has looped back on itself.
                if (referenceSet != null && !referenceSet.Add(root))
                {
                    switch (option)
                    {
                        case FlattenCyclicOption.Throw:
                            throw new CyclicNodeException(root);
                        // Double yields the repeated node one more time, so the point where the
                        // loop closes is visible, and then stops.
                        case FlattenCyclicOption.Double:
                            yield return root;
                            yield break;
                        case FlattenCyclicOption.Distinct:
                            yield break;
                    }
                }
                yield return root;
                // The next node comes from the parent delegate. A chain only ends by reaching
                // null, failing the predicate or repeating a node.
                root = parent(root);
            }
        }

        /// <summary>
        /// Chooses ascending or descending order from a flag, so callers can pass a sort direction
        /// as a value.
        /// </summary>
        public static IOrderedQueryable<TSource> OrderBy<TSource, TKey>(
            this IQueryable<TSource> source,
            System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector,
            bool descending)
            => descending ? source.OrderByDescending(keySelector) : source.OrderBy(keySelector);

        public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            bool descending)
            => descending ? source.OrderByDescending(keySelector) : source.OrderBy(keySelector);

        /// <summary>
        /// Secondary sort keys with the same flag-driven direction, applied after an earlier
        /// OrderBy.
        /// </summary>
        public static IOrderedQueryable<TSource> ThenBy<TSource, TKey>(
            this IOrderedQueryable<TSource> source,
            System.Linq.Expressions.Expression<Func<TSource, TKey>> keySelector,
            bool descending)
            => descending ? source.ThenByDescending(keySelector) : source.ThenBy(keySelector);

        public static IOrderedEnumerable<TSource> ThenBy<TSource, TKey>(
            this IOrderedEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            bool descending)
            => descending ? source.ThenByDescending(keySelector) : source.ThenBy(keySelector);

        /// <summary>
        /// Reads the three sequences in step and stops as soon as any one runs out. Because
        /// &amp;&amp; short-circuits, later enumerators are not advanced once an earlier one is
        /// done.
        /// </summary>
        public static IEnumerable<TResult> Zip<T1, T2, T3, TResult>(
            this IEnumerable<T1> a1,
            IEnumerable<T2> a2,
            IEnumerable<T3> a3,
            Func<T1, T2, T3, TResult> resultSelector)
        {
            using var e1 = a1.GetEnumerator();
            using var e2 = a2.GetEnumerator();
            using var e3 = a3.GetEnumerator();
            while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext())
                yield return resultSelector(e1.Current, e2.Current, e3.Current);
        }

        public static IEnumerable<TResult> Zip<T1, T2, T3, T4, TResult>(
            this IEnumerable<T1> a1,
            IEnumerable<T2> a2,
            IEnumerable<T3> a3,
            IEnumerable<T4> a4,
            Func<T1, T2, T3, T4, TResult> resultSelector)
        {
            using var e1 = a1.GetEnumerator();
            using var e2 = a2.GetEnumerator();
            using var e3 = a3.GetEnumerator();
            using var e4 = a4.GetEnumerator();
            while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext() && e4.MoveNext())
                yield return resultSelector(e1.Current, e2.Current, e3.Current, e4.Current);
        }

        /// <summary>
        /// MoveNext is called at most twice. An empty sequence fails the first call and returns
        /// true, one item fails the second call and returns true, and two or more items give false.
        /// </summary>
        public static bool IsSingleOrEmpty<T>(this IEnumerable<T> values)
        {
            using var e = values.GetEnumerator();
            return !e.MoveNext() || !e.MoveNext();
        }

        /// <summary>
        /// True only when the first MoveNext succeeds and the second fails.
        /// </summary>
        public static bool IsSingle<T>(this IEnumerable<T> values)
        {
            using var e = values.GetEnumerator();
            if (!e.MoveNext())
                return false;
            return !e.MoveNext();
        }

        /// <summary>
        /// Take(2) lets the provider stop counting at two rows.
        /// </summary>
        public static bool IsSingleOrEmpty<T>(this IQueryable<T> values)
            => values.Take(2).Count() <= 1;

        public static bool IsSingle<T>(this IQueryable<T> values)
            => values.Take(2).Count() == 1;

        /// <summary>
        /// Collections answer from Count without enumerating. Other sequences read at most count
        /// items. A count of zero or less always gives false.
        /// </summary>
        public static bool IsCountLess<T>(this IEnumerable<T> values, int count)
            => values is ICollection<T> collection ? collection.Count < count : values.Take(count).Count() < count;

        public static bool IsCountLess<T>(this IQueryable<T> values, int count)
            => values.Take(count).Count() < count;

        /// <summary>
        /// Returns true when the number of items is within [min, max], inclusive, reading as few
        /// items as the source type allows.
        /// </summary>
        public static bool IsCountBetween<T>(this IEnumerable<T> values, int min, int max)
        {
            int count = 0;

            if (values is ICollection<T> collection)
            {
                count = collection.Count;
                return min <= count && count <= max;
            }

            // Take(max + 1) caps the provider's count just above the limit, so a count over max
            // still fails the range test.
            if (values is IQueryable<T> queryable)
            {
                count = queryable.Take(max + 1).Count();
                return min <= count && count <= max;
            }

            using var e = values.GetEnumerator();
            // First loop: fewer than min items means false. Second loop: running out between min
            // and max means true. After that, one more item means the count is over max. For
            // example, min 2, max 3 and 5 items: both loops finish at 3, then MoveNext succeeds,
            // so the result is false.
            while (count < min)
            {
                if (!e.MoveNext())
                    return false;
                count++;
            }
            while (count < max)
            {
                if (!e.MoveNext())
                    return true;
                count++;
            }
            return !e.MoveNext();
        }

        public static IEnumerable<T> Empty<T>()
        {
            yield break;
        }

        /// <summary>
        /// The params keyword lets callers list values inline and get them back as an array.
        /// </summary>
        public static T[] AsArray<T>(params T[] values)
            => values;

        /// <summary>
        /// Endless: calls the factory each time an item is pulled, so callers must limit it, for
        /// example with Take.
        /// </summary>
        public static IEnumerable<T> Generate<T>(Func<T> value)
        {
            while (true)
                yield return value();
        }

        /// <summary>
        /// Yields the start items, then calls nextValue without end.
        /// </summary>
        public static IEnumerable<T> Generate<T>(this IEnumerable<T> start, Func<T> nextValue)
        {
            foreach (var item in start)
                yield return item;

            while (true)
                yield return nextValue();
        }

        /// <summary>
        /// Each new value is computed from the last yielded one. For example, {1} with x=&gt;x*2
        /// gives 1,2,4,8,... An empty start makes the first call use default(T).
        /// </summary>
        public static IEnumerable<T> Generate<T>(this IEnumerable<T> start, Func<T, T> nextValue)
        {
            var value = default(T);
            foreach (var item in start)
                yield return value = item;

            while (true)
                yield return value = nextValue(value);
        }

        /// <summary>
        /// value2 holds the one before last and value holds the last, so nextValue gets (older,
        /// newer). For example, start {0,1} with (a,b)=&gt;a+b gives 0,1,1,2,3,5,... If the start
        /// is shorter than two, the missing values are default(T).
        /// </summary>
        public static IEnumerable<T> Generate<T>(this IEnumerable<T> start, Func<T, T, T> nextValue)
        {
            var value2 = default(T);
            var value = default(T);
            foreach (var item in start)
            {
                value2 = value;
                yield return value = item;
            }

            while (true)
            {
                var newValue = nextValue(value2, value);
                value2 = value;
                yield return value = newValue;
            }
        }

        /// <summary>
        /// Same as the two-value form with a three-item window, passed as (oldest, middle, newest).
        /// Values missing from a short start are default(T).
        /// </summary>
        public static IEnumerable<T> Generate<T>(this IEnumerable<T> start, Func<T, T, T, T> nextValue)
        {
            var value3 = default(T);
            var value2 = default(T);
            var value = default(T);
            foreach (var item in start)
            {
                value3 = value2;
                value2 = value;
                yield return value = item;
            }

            while (true)
            {
                var newValue = nextValue(value3, value2, value);
                value3 = value2;
                value2 = value;
                yield return value = newValue;
            }
        }

        /// <summary>
        /// values is a window of the last pastLength items with index 0 the newest. Each step moves
        /// everything one slot right, dropping the oldest, and then stores the new item at 0. For
        /// example, pastLength 3 with start {1,2} holds [1,0,0], then [2,1,0] before the first
        /// nextValue call.
        /// </summary>
        public static IEnumerable<T> Generate<T>(this IEnumerable<T> start, int pastLength, Func<IList<T>, T> nextValue)
        {
            var effectivePastLength = pastLength;
            // After the decrement, pastLength is the number of slots shifted, which is the window
            // size minus one.
            pastLength--;
            var values = new T[effectivePastLength];
            foreach (var item in start)
            {
                Array.Copy(values, 0, values, 1, pastLength);
                yield return values[0] = item;
            }

            while (true)
            {
                // nextValue receives the live array, which is overwritten on the next step.
                var newValue = nextValue(values);
                Array.Copy(values, 0, values, 1, pastLength);
                yield return values[0] = newValue;
            }
        }

        /// <summary>
        /// Groups the walk's fixed settings, so the recursive flatten passes one object instead of
        /// four arguments at every level.
        /// </summary>
        class FlattenContext<TSource>
        {
            internal readonly Func<TSource, IEnumerable<TSource>> selector;
            internal readonly HashSet<TSource> referenceSet;
            internal readonly Func<TSource, bool> predicate;
            internal readonly FlattenCyclicOption option;

            public FlattenContext(Func<TSource, IEnumerable<TSource>> selector, HashSet<TSource> referenceSet, Func<TSource, bool> predicate, FlattenCyclicOption option)
            {
                this.selector = selector;
                this.referenceSet = referenceSet;
                this.predicate = predicate;
                this.option = option;
            }
        }

        /// <summary>
        /// Compares by object identity and hashes with RuntimeHelpers.GetHashCode, so an overridden
        /// Equals or GetHashCode on the element type has no effect here.
        /// </summary>
        public class ReferenceEqualityComparer<T> : IEqualityComparer<T>, IEqualityComparer
        {
            /// <summary>
            /// Each read of Default builds a new instance. Instances carry no state, so any of them
            /// behaves the same.
            /// </summary>
            public new static ReferenceEqualityComparer<T> Default => new ReferenceEqualityComparer<T>();

            protected ReferenceEqualityComparer() { }

            public bool Equals(object x, object y) => ReferenceEquals(x, y);
            public bool Equals(T x, T y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
            public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
        }

        /// <summary>
        /// Thrown under FlattenCyclicOption.Throw. Node holds the element that was reached a second
        /// time.
        /// </summary>
        public class CyclicNodeException : Exception
        {
            public object Node { get; private set; }

            public CyclicNodeException(object node = null)
                => Node = node;
        }

        /// <summary>
        /// Value types are compared by value, because boxing copies would never be reference-equal.
        /// Reference types are compared by identity, so two distinct objects that are Equal still
        /// count as separate nodes.
        /// </summary>
        static IEqualityComparer<TSource> getEqualityComparer<TSource>()
            => typeof(TSource).IsValueType
            ? EqualityComparer<TSource>.Default as IEqualityComparer<TSource>
            : ReferenceEqualityComparer<TSource>.Default;

        static IEnumerable<TSource> flatten<TSource>(
            TSource root,
            Func<TSource, IEnumerable<TSource>> selector,
            HashSet<TSource> referenceSet,
            Func<TSource, bool> predicate,
            FlattenCyclicOption option)
            => flatten(root, new FlattenContext<TSource>(selector, referenceSet, predicate, option));

        /// <summary>
        /// Pre-order: the node is yielded before its children, and each child's subtree is finished
        /// before the next child starts. The recursion is lazy, so the selector runs only as far as
        /// the caller enumerates.
        /// </summary>
        static IEnumerable<TSource> flatten<TSource>(TSource root, FlattenContext<TSource> context)
        {
            if (root != null)
            {
                // The predicate is checked before the node is added to the set, so a rejected node
                // is not recorded and does not count as seen.
                if (context.predicate != null && !context.predicate(root))
                    yield break;

                // A failed Add means this node was already yielded somewhere in the current
                // enumeration, either through a cycle or through a second path to it.
                if (context.referenceSet != null && !context.referenceSet.Add(root))
                {
                    switch (context.option)
                    {
                        case FlattenCyclicOption.Throw:
                            throw new CyclicNodeException(root);
                        case FlattenCyclicOption.Double:
                            // Double yields the node again but does not descend, so a cycle shows
                            // its repeat once and then stops.
                            yield return root;
                            yield break;
                        case FlattenCyclicOption.Distinct:
                            yield break;
                    }
                }

                yield return root;

                // Every child shares the same context, and so the same seen-set, across the whole
                // walk.
                foreach (var node in context.selector(root).SelectMany(n => flatten(n, context)))
                    yield return node;
            }
        }

        /// <summary>
        /// The enumerator must already be on the first element. Only a strictly smaller key
        /// replaces the current best, so among tied keys the earliest element wins. For example,
        /// keys 3,1,1 return the element with the first 1.
        /// </summary>
        static TSource minElement<TSource, TKey>(IEnumerator<TSource> sourceEnumerator, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            var min = sourceEnumerator.Current;
            var minKey = keySelector(min);

            while (sourceEnumerator.MoveNext())
            {
                var candidate = sourceEnumerator.Current;
                var candidateProjected = keySelector(candidate);
                if (comparer.Compare(candidateProjected, minKey) < 0)
                {
                    minKey = candidateProjected;
                    min = candidate;
                }
            }
            return min;
        }

        /// <summary>
        /// The comparison is reversed, so a candidate replaces the best only when its key is
        /// strictly greater. Ties therefore also keep the earliest element.
        /// </summary>
        static TSource maxElement<TSource, TKey>(IEnumerator<TSource> sourceEnumerator, Func<TSource, TKey> keySelector, IComparer<TKey> comparer)
        {
            var max = sourceEnumerator.Current;
            var maxKey = keySelector(max);

            while (sourceEnumerator.MoveNext())
            {
                var candidate = sourceEnumerator.Current;
                var candidateProjected = keySelector(candidate);
                if (comparer.Compare(maxKey, candidateProjected) < 0)
                {
                    maxKey = candidateProjected;
                    max = candidate;
                }
            }
            return max;
        }
    }
}
