/*
 * Tests ListViewDefaultComparer as the IComparer given to Array.Sort. SortBy names a property,
 * optionally a dotted path into nested objects, together with a direction. The tests cover natural
 * string order, nested paths, the priority of later SortBy calls, descending order and where nulls
 * go.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Obrotro.Windows.Controls;
using Xunit;

namespace Obrotro.Tests
{
    public class ListViewDefaultComparerTests
    {
        private sealed class Item
        {
            public string Name { get; set; }
            public int Group { get; set; }
            public Item Inner { get; set; }
        }

        /// <summary>
        /// Sorts the array in place and returns the names, writing a null item as "(null)".
        /// </summary>
        private static string[] SortedNames(ListViewDefaultComparer comparer, params Item[] items)
        {
            Array.Sort(items, comparer);
            return items.Select(x => x == null ? "(null)" : x.Name).ToArray();
        }

        [Fact]
        public void StringsSortInNaturalOrderIgnoringCase()
        {
            var comparer = new ListViewDefaultComparer();
            comparer.SortBy("Name", ListSortDirection.Ascending);

            // Digit runs compare as numbers, so 2 sorts before 10, and case is ignored, which
            // places File2 between file1 and file10.
            Assert.Equal(new[] { "file1", "File2", "file10" },
                SortedNames(comparer, new Item { Name = "file10" }, new Item { Name = "File2" }, new Item { Name = "file1" }));
        }

        [Fact]
        public void NestedPathSortsByTheInnerValue()
        {
            var comparer = new ListViewDefaultComparer();
            comparer.SortBy("Inner.Group", ListSortDirection.Ascending);

            // The values reached through the path are 30, 4 and 20, so the ascending order is b
            // (4), c (20), a (30).
            Assert.Equal(new[] { "b", "c", "a" }, SortedNames(comparer,
                new Item { Name = "a", Inner = new Item { Group = 30 } },
                new Item { Name = "b", Inner = new Item { Group = 4 } },
                new Item { Name = "c", Inner = new Item { Group = 20 } }));
        }

        [Fact]
        public void LatestSortByComesFirstAndDescendingReverses()
        {
            var comparer = new ListViewDefaultComparer();
            comparer.SortBy("Group", ListSortDirection.Ascending);
            comparer.SortBy("Name", ListSortDirection.Ascending);
            comparer.SortBy("Group", ListSortDirection.Descending);

            // Sorting again by Group replaces its earlier entry and moves it to the front, so Name
            // becomes the tie-breaker.
            Assert.Equal(new[] { "Group", "Name" }, comparer.SortDescriptions.Select(x => x.PropertyName));
            // Descending by Group puts both Group 2 items before y1 (Group 1). Name ascending then
            // breaks the tie: x1 before x2.
            Assert.Equal(new[] { "x1", "x2", "y1" }, SortedNames(comparer,
                new Item { Name = "y1", Group = 1 },
                new Item { Name = "x2", Group = 2 },
                new Item { Name = "x1", Group = 2 }));
        }

        [Fact]
        public void NullsComeFirst()
        {
            var comparer = new ListViewDefaultComparer();
            comparer.SortBy("Inner.Name", ListSortDirection.Descending);

            // Even in descending order, the null item and the item whose path ends in null come
            // first. Then "10" is placed above "2" by number, so b comes before a.
            Assert.Equal(new[] { "(null)", "no inner", "b", "a" }, SortedNames(comparer,
                new Item { Name = "a", Inner = new Item { Name = "2" } },
                new Item { Name = "no inner" },
                null,
                new Item { Name = "b", Inner = new Item { Name = "10" } }));
        }
    }
}
