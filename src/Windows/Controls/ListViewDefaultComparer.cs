/*
 * Orders list items by a prioritized list of sort descriptions, each naming a property or a
 * dot-separated property path that is read by reflection. SortBy moves a property to the front of
 * that list. Compare tries each description in turn until one of them tells the two items apart.
 * When both values reached by a path are strings, they are compared through a Windows shell call;
 * otherwise IComparable is used, and failing that their ToString text. Nulls and missing
 * properties sort first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// This is the default comparer for the listview.
    /// Additional comparers can be created that implement IListViewCustomComparer.
    /// Comparing strings ignores upper case and orders numbers within strings by their value.
    /// e.g. [40] -> [102]  -> length [400]. in a normal compare would be [102]->[400]->[40]
    /// </summary>
    public class ListViewDefaultComparer : IListViewCustomComparer, IComparer
    {
        /// <summary>
        /// Ordered by priority: index 0 is the primary key, and later entries only break ties left
        /// by earlier ones.
        /// </summary>
        private readonly SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();

        /// <summary>
        /// Returns a collection of the various SortDescriptions that are currently sorted.
        /// </summary>
        public SortDescriptionCollection SortDescriptions
        {
            get { return _sortDescriptions; }
        }

        /// <summary>
        /// Sorts by the given property first, in the given direction.
        /// </summary>
        public void SortBy(string propertyName, ListSortDirection direction)
        {
            // Only the first entry with a matching name is removed, and the property is then
            // reinserted at the front, so sorting again by an existing key promotes it instead of
            // duplicating it. Example: [Name asc, Size desc] followed by SortBy("Size", Ascending)
            // gives [Size asc, Name asc].
            for (int i = 0; i < SortDescriptions.Count; i++)
            {
                if (SortDescriptions[i].PropertyName == propertyName)
                {
                    SortDescriptions.RemoveAt(i);
                    break;
                }
            }

            SortDescriptions.Insert(0, new SortDescription(propertyName, direction));
        }

        /// <summary>
        /// Compares the given objects based on SortDescriptions
        /// </summary>
        public int Compare(object x, object y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                return 0;

            if (ReferenceEquals(x, null))
                return -1;

            if (ReferenceEquals(y, null))
                return 1;

            // With no sort descriptions the loop never runs, so every pair of non-null items
            // compares equal.
            for (int i = 0; i < SortDescriptions.Count; i++)
            {
                int result = Compare(x, y, i);

                if (result != 0)
                    return result;
            }

            return 0;
        }

        private int Compare(object x, object y, int propertyIndex)
        {
            int compareResult = 0;

            if (CompareNullPossibilities(x, y, out compareResult))
                return compareResult;

            SortDescription sortDescription = SortDescriptions[propertyIndex];

            if (String.IsNullOrEmpty(sortDescription.PropertyName))
                return 0;

            // A path such as "Owner.Name" is walked one segment at a time on each side. Properties
            // are looked up on each value's own runtime type, so the two items need not share a
            // type.
            string[] properties = sortDescription.PropertyName.Split(new char[] { '.' });

            object valueX = x;
            object valueY = y;

            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo propertyValueX = valueX.GetType().GetProperty(properties[i]);
                PropertyInfo propertyValueY = valueY.GetType().GetProperty(properties[i]);

                // A segment that is missing on one side counts like a null value on that side.
                // These early returns bypass the direction check below, so nulls and missing
                // properties sort first even for descending keys.
                if (CompareNullPossibilities(propertyValueX, propertyValueY, out compareResult))
                    return compareResult;

                valueX = propertyValueX.GetValue(valueX, null);
                valueY = propertyValueY.GetValue(valueY, null);

                if (CompareNullPossibilities(valueX, valueY, out compareResult))
                    return compareResult;
            }

            int compareValuesResult = CompareValue(valueX, valueY);

            if (sortDescription.Direction == ListSortDirection.Ascending)
                return compareValuesResult;

            return -compareValuesResult;
        }

        private static bool CompareNullPossibilities(object x, object y, out int comparison)
        {
            bool isXNull = (x == null);
            bool isYNull = (y == null);

            if (isXNull && isYNull)
            {
                comparison = 0;
                return true;
            }

            if (isXNull)
            {
                comparison = -1;
                return true;
            }

            if (isYNull)
            {
                comparison = 1;
                return true;
            }

            comparison = 0;
            return false;
        }

        private static int CompareValue(object x, object y)
        {
            string xString = x as string;
            string yString = y as string;

            // Two strings go through the shell's logical comparison, which ignores case and orders
            // runs of digits by their numeric value.
            if ((xString != null) && (yString != null))
                return NativeMethods.StrCmpLogicalW(xString, yString);

            IComparable xComparable = x as IComparable;
            if (xComparable != null)
                return xComparable.CompareTo(y);

            IComparable yComparable = y as IComparable;
            // Only y is comparable here, so its result is negated to keep the sign relative to x.
            if (yComparable != null)
                return -yComparable.CompareTo(x);

            // Neither value is IComparable, so their ToString text is compared logically instead.
            if (x != null && y != null)
            {
                xString = x.ToString();
                yString = y.ToString();

                if (xString != null && yString != null)
                    return NativeMethods.StrCmpLogicalW(xString, yString);
            }

            return Comparer<object>.Default.Compare(x, y);
        }

        private static class NativeMethods
        {
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern int StrCmpLogicalW(string strA, string strB);
        }
    }
}
