/*
 * Checks the collection, random-pick, dictionary, text, comparer, GameObject and layer-mask
 * extension helpers with xUnit facts, comparing each result with hand-worked values. The random
 * facts seed System.Random so that runs repeat. The weighted facts count thousands of draws and
 * accept a band around the expected share. The constructor resets the engine's static state so
 * that objects one fact creates are not found by another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ExtensionTests
{
    /// <summary>
    /// A minimal IProbability whose settable Probability acts as the item's weight in
    /// RandomChoiceProbability.
    /// </summary>
    class Weighted : IProbability
    {
        public float Probability { get; set; }
    }

    class Marker : MonoBehaviour
    {
        public bool Deeper = true;
    }

    /// <summary>
    /// xUnit builds a new instance for each fact, so this reset runs before every fact.
    /// </summary>
    public ExtensionTests() => Engine.Reset();

    [Fact]
    public void RandomPicksComeFromTheirCollections()
    {
        var random = new System.Random(7);
        var list = new List<int> { 1, 2, 3, 4, 5 };
        Assert.Contains(list.RandomChoice(random), list);
        Assert.Contains(Enumerable.Range(1, 5).RandomChoice(random), list);
        Assert.Contains(new[,] { { 1, 2 }, { 3, 4 } }.RandomChoice(random), list);
        // The expected set stops at 4, so the upper end 5 is never accepted.
        Assert.Contains(new Vector2Int(2, 5).ToRandomInt(), new[] { 2f, 3f, 4f });
        Assert.Contains(new Vector2(2.9f, 5.9f).ToRandomInt(), new[] { 2, 3, 4 });
        Assert.InRange(new Vector2(2, 5).ToRandomFloat(), 2, 5);

        var picked = list.GetRandomArray(3, random);
        // Three picks that are distinct and all drawn from the list give a count of exactly 3.
        Assert.Equal(3, picked.Distinct().Intersect(list).Count());
        list.Shuffle(random);
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.OrderBy(x => x));
        Assert.True(list.RandomDelete(random));
        Assert.Equal(4, list.Count);
        Assert.False(new List<int>().RandomDelete(random));
    }

    [Fact]
    public void AGaussianPickStaysInTheListAndBunchesAtItsStart()
    {
        var random = new System.Random(3);
        var list = new[] { 0, 1, 2, 3, 4 };
        var picks = Enumerable.Range(0, 2000).Select(_ => list.RandomChoiceGausse(random)).ToList();
        Assert.All(picks, p => Assert.InRange(p, 0, 4));
        // Over 2000 draws, index 0 should be drawn more often than the middle index 2.
        Assert.True(picks.Count(p => p == 0) > picks.Count(p => p == 2));
    }

    [Fact]
    public void WeightedPicksFollowTheWeights()
    {
        var random = new System.Random(11);
        var light = new Weighted { Probability = 1 };
        var heavy = new Weighted { Probability = 3 };
        var items = new[] { light, heavy };
        // Weights 1 and 3 give heavy 3/4 of 4000 draws, which is 3000, checked within ±200.
        Assert.InRange(Enumerable.Range(0, 4000).Count(_ => items.RandomChoiceProbability(random) == heavy), 2800, 3200);
        // Here the selector makes each value its own weight: 9/(1+9) of 4000 is 3600, checked
        // within ±200.
        Assert.InRange(Enumerable.Range(0, 4000).Count(_ => new[] { 1, 9 }.RandomChoiceProbability(random, x => x) == 9), 3400, 3800);
        Assert.Null(new Weighted[0].RandomChoiceProbability(random));
    }

    [Fact]
    public void RandomWithForbiddenItemsFallsBackToTheWholeSetAndSaysSo()
    {
        var random = new System.Random(5);
        // Forbidding 1 and 2 leaves only 3, and true reports that an allowed item was found.
        Assert.True(new[] { 1, 2, 3 }.Random(new[] { 1, 2 }, out var selected, random));
        Assert.Equal(3, selected);
        // With every item forbidden, it returns false yet still picks from the whole set.
        Assert.False(new[] { 1, 2, 3 }.Random(new[] { 1, 2, 3 }, out selected, random));
        Assert.Contains(selected, new[] { 1, 2, 3 });
    }

    [Fact]
    public void ListHelpersClipTheirRanges()
    {
        var list = new List<int> { 0, 1, 2, 3, 4 };
        // List<T> has a Slice of its own since .NET 8, which Unity's runtime lacks.
        Assert.Equal(new[] { 3, 4 }, CollectionExtensions.Slice(list, 3, 10));
        // A start past the end yields an empty slice rather than throwing.
        Assert.Empty(CollectionExtensions.Slice(list, 7, 2));
        Assert.Equal(new[] { 3, 4 }, list.SliceToArray(3, 10));
        Assert.Empty(list.SliceToArray(7, 2));
        // Shifting 5 items by 7 acts as a shift by 7 mod 5 = 2, so {0,1,2,3,4} becomes
        // {2,3,4,0,1}.
        Assert.Equal(new[] { 2, 3, 4, 0, 1 }, list.Shift(7));
        Assert.Equal(3, list.FindIndex(x => x == 3));
        Assert.Equal(-1, list.FindIndex(x => x == 9));
        // Indexes 5 and -1 are outside the list, and both calls are expected to return 0.
        Assert.Equal(0, list.SafeIndex(5));
        Assert.Equal(0, list.SafeIndex(-1));
        var sum = 0;
        list.ForEach(x => sum += x);
        Assert.Equal(10, sum);

        // Start 9 lies past the end, so nothing is removed; the next call's count 10 is clipped,
        // removing only 3 and 4.
        list.RemoveRangeSafe(9, 1);
        list.RemoveRangeSafe(3, 10);
        Assert.Equal(new[] { 0, 1, 2 }, list);
        var trimmed = new List<int> { 0, 1, 2, 3, 4, 5 };
        trimmed.TrimToRange(1, 3);
        Assert.Equal(new[] { 1, 2, 3 }, trimmed);
        var names = new List<string>();
        Assert.False(names.AddIfNotNull(null));
        Assert.True(names.AddIfNotNull("a"));
        Assert.Single(names);
    }

    [Fact]
    public void InsertionSortKeepsTheOrderOfEqualItems()
    {
        var list = new List<(int key, string name)> { (2, "a"), (1, "b"), (2, "c"), (1, "d") };
        list.InsertionSort((x, y) => x.key.CompareTo(y.key));
        // Keys 1 keep b before d and keys 2 keep a before c, giving "bdac" only if the sort is
        // stable.
        Assert.Equal("bdac", string.Concat(list.Select(x => x.name)));
    }

    [Fact]
    public void DictionaryHelpersStoreWhatTheyReturn()
    {
        var lists = new Dictionary<string, List<int>>();
        var created = lists.TryGetOrCreate("a");
        // The second call must return the list the first call stored, not a new one.
        Assert.Same(created, lists.TryGetOrCreate("a"));
        var set = new List<int> { 1 };
        Assert.Same(set, lists.TryGetOrSet("b", set));
        Assert.Same(set, lists["b"]);
        // A null key yields null here rather than an ArgumentNullException.
        Assert.Null(lists.TryGetOrDefault(null));
        Assert.Null(lists.GetOrDefault("c", null));

        var numbers = new Dictionary<string, int> { ["a"] = 1 };
        numbers.SetOrCreate("a", 2);
        numbers.SetOrCreate("b", 3);
        numbers.AddRange(new Dictionary<string, int> { ["c"] = 4 });
        Assert.Equal("a2b3c4", numbers.Select(p => p.Key + p.Value).ToLine());
        Assert.Throws<ArgumentNullException>(() => numbers.AddRange(null));
    }

    [Fact]
    public void TextAndComparersOrderAndJoinItems()
    {
        // Items are joined with "\n" and no trailing newline; an empty sequence gives "".
        Assert.Equal("1\n2\n3", new[] { 1, 2, 3 }.ToStringColumn());
        Assert.Equal("", new int[0].ToStringColumn());
        Assert.Equal("123", new[] { 1, 2, 3 }.ToLine());
        var list = new List<int> { 2, 3, 1 };
        list.Sort(CollectionExtensions.ReverseComparer<int>.Default);
        Assert.Equal(new[] { 3, 2, 1 }, list);
        // The cast picks the Func<int,int,int> overload; last digits 9, 1 and 5 then sort as 21,
        // 5, 19.
        CollectionExtensions.DelegateComparer<int> byLastDigit = (Func<int, int, int>)((x, y) => (x % 10).CompareTo(y % 10));
        list = new List<int> { 19, 21, 5 };
        list.Sort(byLastDigit);
        Assert.Equal(new[] { 21, 5, 19 }, list);
    }

    [Fact]
    public void GameObjectHelpersWalkTheTree()
    {
        var root = new GameObject("Root");
        root.transform.position = new Vector3(1, 2, 3);
        var child = GameObjectExtensions.Create("Child", root.transform);
        var grandchild = GameObjectExtensions.Create("Grandchild", child.transform);
        var other = GameObjectExtensions.Create("Other", root.transform);
        // A created child lands at its parent's world position, so the grandchild sits at (1,2,3)
        // too.
        Assert.Equal(new Vector3(1, 2, 3), grandchild.transform.position);
        var rootMarker = root.AddComponent<Marker>();
        var childMarker = child.GetOrAddComponent<Marker>();
        Assert.Same(childMarker, child.GetOrAddComponent<Marker>());
        var grandchildMarker = grandchild.AddComponent<Marker>();
        var otherMarker = other.AddComponent<Marker>();

        // Excluding the root, the search stops at the first Marker on each branch, so it never
        // reaches grandchild. Including the root stops at the root's own Marker.
        Assert.Equal(new[] { childMarker, otherMarker }, root.GetComponentsInChildrenByFirstInclude<Marker>(false));
        Assert.Equal(new[] { rootMarker }, root.GetComponentsInChildrenByFirstInclude<Marker>(true));
        childMarker.Deeper = false;
        // Root and other pass, but child's false Deeper stops descent, so grandchild's Marker is
        // left out.
        Assert.Equal(new[] { rootMarker, childMarker, otherMarker }, root.GetComponentsInChildrens<Marker>(m => m.Deeper));

        child.SetActive(false);
        // The scene search counts inactive objects too (all 4), while FindObjectsOfType(false)
        // sees only root and other.
        Assert.Equal(4, GameObjectExtensions.FindObjectOfTypeScene<Marker>().Count());
        Assert.Equal(2, Object.FindObjectsOfType<Marker>(false).Length);
        root.SetLayerRecursively(5);
        Assert.Equal(5, grandchild.layer);
    }

    [Fact]
    public void LayerInMaskReadsTheLayersBit()
    {
        // 8 | 2 = 10 sets bits 3 and 1; layer 2's bit (4) is clear.
        LayerMask mask = 8 | 2;
        Assert.True(mask.LayerInMask(3));
        Assert.True(mask.LayerInMask(1));
        Assert.False(mask.LayerInMask(2));
    }
}
