/*
 * Random picking, shuffling, slicing and dictionary helpers for lists, sequences and 2D arrays,
 * plus two comparer classes. Each random helper without a Random argument hands the static
 * generator below to its twin that takes one, so the parameterless overloads all draw from one
 * sequence. Pass your own Random when a repeatable sequence is needed. GetRandomArray and Shift
 * are built on Shuffle and Slice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class CollectionExtensions {
    /// <summary>
    /// Shared by every parameterless overload in this class.
    /// </summary>
    private static readonly System.Random random = new System.Random();

	public static T RandomChoice<T>(this IList<T> collection)
    {
        return collection.RandomChoice(random);
    }

    /// <summary>
    /// Draws a standard-normal value with the Box-Muller transform, scales it by the last index and
    /// clamps it to the list, so picks bunch at index 0.
    /// </summary>
    public static T RandomChoiceGausse<T>(this IList<T> collection, System.Random random)
    {
        var u1 = random.NextDouble();
        var u2 = random.NextDouble();
        var z0 = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2);
        return collection[Mathf.Clamp(Mathf.RoundToInt((float)(z0 * (collection.Count - 1))), 0, collection.Count - 1)];
    }

    public static T RandomChoice<T>(this IList<T> collection, System.Random random)
    {
        // A null or empty list gives default(T) rather than throwing.
        if (collection == null || collection.Count == 0) return default;
        return collection[random.Next(0, collection.Count)];
    }

    public static bool RandomDelete<T>(this IList<T> collection, System.Random random)
    {
        if (collection == null || collection.Count == 0) return false;
        var index = random.Next(0, collection.Count);
        collection.RemoveAt(index);
        return true;
    }

    public static T RandomChoice<T>(this IEnumerable<T> collection)
    {
        return collection.RandomChoice(random);
    }

    /// <summary>
    /// Enumerates the sequence twice, once to count and once to fetch. When it is empty, Next(0, 0)
    /// returns 0 and ElementAtOrDefault gives default(T).
    /// </summary>
    public static T RandomChoice<T>(this IEnumerable<T> collection, System.Random random)
    {
        if (collection == null) return default;
        var index = random.Next(0, collection.Count());
        return collection.ElementAtOrDefault(index);
    }

    static float GetProbability<T>(T elem) where T : IProbability
    {
        return elem.Probability;
    }

    public static T RandomChoiceProbability<T>(this IEnumerable<T> collection, System.Random random)
        where T : IProbability
    {
        return collection.RandomChoiceProbability(random, GetProbability);
    }

    /// <summary>
    /// Roulette-wheel pick: each element owns a slice of [0, sum] as wide as its weight. With
    /// weights 1 and 3 the sum is 4. A draw of 2.5 misses [0, 1], then smartSum becomes 1 and [1,
    /// 4] holds it, so the second element is returned. Both bounds are inclusive, so a draw on a
    /// boundary goes to the earlier element. The sequence is enumerated three times and the weight
    /// function runs twice per element, so both should give the same results each time.
    /// </summary>
    public static T RandomChoiceProbability<T>(this IEnumerable<T> collection, System.Random random,
        Func<T, float> probability)
    {
        if (collection == null || collection.Count() == 0) return default(T);
        var sum = 0f;
        foreach (var obj in collection)
        {
            sum += probability(obj);
        }

        var val = (float)random.NextDouble() * sum;
        var smartSum = 0f;
        foreach (var obj in collection)
        {
            var currentProbability = probability(obj);
            if (val >= smartSum && val <= smartSum + currentProbability)
            {
                return obj;
            }

            smartSum += currentProbability;
        }
            

        throw new Exception("This can't happen!");
    }

    private struct Prob<T>
    {
        public float probability;
        public float start;
        public T obj;
    }

    /// <summary>
    /// Except also drops duplicates, so each distinct allowed value has the same chance. If every
    /// value is forbidden, the pick falls back to the whole target and false is returned. An empty
    /// target yields default(T) and false.
    /// </summary>
    public static bool Random<T>(this IEnumerable<T> target, IEnumerable<T> forbidden, out T selected, System.Random rnd) {
        var success = true;
        var list = target.Except(forbidden);
        if (!list.Any()) {
            list = target;
            success = false;
        }

        selected = list.RandomChoice(rnd);
        return success;
    }

    /// <summary>
    /// Puts each element on its own line, with no trailing newline. An empty sequence gives an
    /// empty string and null gives null.
    /// </summary>
    public static string ToStringColumn<T>(this IEnumerable<T> sequence)
    {
        if (sequence == null) return null;
        var builder = new StringBuilder();
        using (var enumerator = sequence.GetEnumerator())
        {
            if (enumerator.MoveNext())
            {
                builder.AppendFormat("{0}", enumerator.Current);
                while (enumerator.MoveNext())
                {
                    builder.AppendFormat("\n{0}", enumerator.Current);
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Concatenates the elements with no separator between them.
    /// </summary>
    public static string ToLine<T>(this IEnumerable<T> sequence)
    {
        if (sequence == null) return null;
        var builder = new StringBuilder();
        using (var enumerator = sequence.GetEnumerator())
        {
            if (enumerator.MoveNext())
            {
                builder.AppendFormat("{0}", enumerator.Current);
                while (enumerator.MoveNext())
                {
                    builder.AppendFormat("{0}", enumerator.Current);
                }
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Swaps the argument order so that sorts run descending. With no inner comparer it wraps
    /// Comparer&lt;T&gt;.Default.
    /// </summary>
    public class ReverseComparer<T> : Comparer<T>
    {
        private static ReverseComparer<T> _defaultComparer;
        private readonly IComparer<T> inner;

        public ReverseComparer() : this(null)
        {
        }

        public ReverseComparer(IComparer<T> inner)
        {
            this.inner = inner ?? Comparer<T>.Default;
        }

        public override int Compare(T x, T y)
        {
            return inner.Compare(y, x);
        }

        /// <summary>
        /// Created on first use, then cached for each T.
        /// </summary>
        public static ReverseComparer<T> Default => _defaultComparer ?? (_defaultComparer = new ReverseComparer<T>());
    }

    #region Extend Array with helper

    public class DelegateComparer<T> : Comparer<T>
    {
        private Func<T, T, int> compareFunc;

        public DelegateComparer(Func<T, T, int> compareFunc)
        {
            this.compareFunc = compareFunc;
        }

        public override int Compare(T x, T y)
        {
            return compareFunc(x, y);
        }
        
        /// <summary>
        /// Lets a Func&lt;T, T, int&gt; be passed wherever a DelegateComparer&lt;T&gt; is expected.
        /// </summary>
        public static implicit operator DelegateComparer<T>(Func<T, T, int> compareFunc) {
            return new DelegateComparer<T>(compareFunc);
        }
    }

    public static T RandomChoice<T>(this T[,] array)
    {
        return array.RandomChoice(random);
    }

    /// <summary>
    /// Picks a row and a column independently. A dimension of length 0 makes Next return 0 and the
    /// indexer throw.
    /// </summary>
    public static T RandomChoice<T>(this T[,] array, System.Random random)
    {
        return array[random.Next(0, array.GetLength(0)), random.Next(0, array.GetLength(1))];
    }

    public static T[] GetRandomArray<T>(this IList<T> list, int count)
    {
        return list.GetRandomArray(count, random);
    }

    /// <summary>
    /// Shuffles the index list rather than the list itself, so the source is left untouched and no
    /// position is chosen twice. A count above list.Count is capped, so asking for 10 from 4 items
    /// returns all 4 in random order.
    /// </summary>
    public static T[] GetRandomArray<T>(this IList<T> list, int count, System.Random random)
    {
        count = Math.Min(count, list.Count);
        var indexes = new List<int>(list.Count);
        for (var i = 0; i < list.Count; i++)
            indexes.Add(i);
        indexes.Shuffle(random);
        indexes = indexes.Slice(0, count);
        var result = new T[indexes.Count];
        var index = 0;
        foreach (var listIndex in indexes)
        {
            result[index] = list[listIndex];
            index++;
        }

        return result;
    }

    public static bool AddIfNotNull<T>(this IList<T> collection, T value) where T : class
    {
        if (value == null) return false;
        collection.Add(value);
        return true;
    }


    /// <summary>
    /// A start equal to Count gives an empty array, and a start past Count returns early.
    /// </summary>
    public static T[] SliceToArray<T>(this IList<T> list, int from, int count)
    {
        if (list.Count < from) return new T[0];
        count = Math.Min(list.Count - from, count);
        var array = new T[count];
        for (var i = 0; i < count; i++)
            array[i] = list[from + i];
        return array;
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        list.Shuffle(random);
    }

    /// <summary>
    /// Fisher-Yates from the end: each pass picks from the n unshuffled slots, then swaps that pick
    /// into the last of them, which is fixed from then on.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, System.Random random)
    {
        var n = list.Count;
        while (n > 1)
        {
            var index = random.Next(0, n);
            n--;
            var temp = list[index];
            list[index] = list[n];
            list[n] = temp;
        }
    }

    /// <summary>
    /// Rotates left into a new list. With 5 items and offset 7, the offset becomes 2, giving items
    /// 2 to 4 followed by items 0 and 1. An empty list makes the modulo divide by zero.
    /// </summary>
    public static List<T> Shift<T>(this IList<T> list, int offset)
    {
        offset = offset % list.Count;
        var end = list.Slice(offset, list.Count);
        end.AddRange(list.Slice(0, offset));
        return end;
    }

    public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison)
    {
        if (list == null)
            throw new ArgumentNullException(nameof(list));
        if (comparison == null)
            throw new ArgumentNullException(nameof(comparison));
        var count = list.Count;
        for (var i = 1; i < count; ++i)
        {
            var key = list[i];

            var j = i - 1;
            // Only a strictly greater item is moved, so equal items keep their order and the sort
            // is stable.
            for (; j >= 0 && comparison(list[j], key) > 0; j--)
                list[j + 1] = list[j];
            list[j + 1] = key;
        }
    }

    /// <summary>
    /// Count is clipped to the items left after from. A start past the end gives a negative count,
    /// so the loop never runs and the result is empty.
    /// </summary>
    public static List<T> Slice<T>(this IList<T> list, int from, int count)
    {
        if (list.Count < from) count = 0;
        count = Math.Min(list.Count - from, count);
        var result = new List<T>();
        for (var i = 0; i < count; i++)
            result.Add(list[from + i]);
        return result;
    }

    /// <summary>
    /// Clips the range to the list, and does nothing when the start is past the end or the clipped
    /// count is not positive.
    /// </summary>
    public static void RemoveRangeSafe<T>(this List<T> list, int from, int count)
    {
        if (list.Count < from) return;
        count = Math.Min(list.Count - from, count);
        if (count <= 0) return;
        list.RemoveRange(from, count);
    }

    public static void TrimToRange<T>(this List<T> list, int from, int count)
    {
        list.RemoveRangeSafe(from + count, list.Count - count);
        list.RemoveRangeSafe(0, from);
    }

    /// <summary>
    /// Returns -1 when no element matches.
    /// </summary>
    public static int FindIndex<T>(this IList<T> array, Predicate<T> match)
    {
        var index = 0;
        foreach (var obj in array)
        {
            if (match(obj))
            {
                return index;
            }
            index++;
        }

        return -1;
    }

    public static T SafeIndex<T>(this IList<T> list, int index)
    {
        if (index < 0 || index >= list.Count)
        {
            return default;
        }
        return list[index];
    }



    public static V TryGetOrCreate<K, V>(this Dictionary<K, V> dict, K key) where V : new()
    {
        if (!dict.TryGetValue(key, out var v))
        {
            v = new V();
            dict.Add(key, v);
        }

        return v;
    }

    /// <summary>
    /// Checks for a null key first, because Dictionary throws on a null key. A missing key returns
    /// default(V).
    /// </summary>
    public static V TryGetOrDefault<K, V>(this Dictionary<K, V> dict, K key)
    {
        if (key == null) return default;
        dict.TryGetValue(key, out var value);
        return value;
    }

    /// <summary>
    /// On a miss, the given defaultValue object itself is stored and returned.
    /// </summary>
    public static V TryGetOrSet<K, V>(this Dictionary<K, V> dict, K key, V defaultValue) where V : new()
    {
        if (!dict.TryGetValue(key, out V v))
        {
            v = defaultValue;
            dict.Add(key, defaultValue);
        }

        return v;
    }

    public static V GetOrDefault<K, V>(this Dictionary<K,V> dict, K key, V defaultValue) 
    {
        return dict.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static void SetOrCreate<K, V>(this Dictionary<K, V> dict, K key, V value)
    {
        if (dict.ContainsKey(key))
        {
            dict[key] = value;
            return;
        }

        dict.Add(key, value);
    }

    public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
    {
        foreach (var x in enumerable)
        {
            action(x);
        }
    }
    #endregion

    #region Working with Dictionarys
    /// <summary>
    /// Add throws on a duplicate key, and any entries copied before it stay in source.
    /// </summary>
    public static void AddRange<T, S>(this Dictionary<T, S> source, Dictionary<T, S> collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException("Collection is null");
        }
        foreach (var item in collection)
        {
            source.Add(item.Key, item.Value);
        }
    }
    #endregion
}
