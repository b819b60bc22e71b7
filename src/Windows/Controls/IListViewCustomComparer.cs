using System.Collections;
using System.ComponentModel;

namespace Obrotro.Windows.Controls
{
    public interface IListViewCustomComparer : IComparer
    {
        /// <summary>
        /// Gets the current sort descriptions.
        /// </summary>
        /// <value>The sort descriptions.</value>
        SortDescriptionCollection SortDescriptions
        {
            get;
        }

        /// <summary>
        /// Sorts the list view by the specified property name and sort direction.
        /// </summary>
        void SortBy(string propertyName, ListSortDirection direction);
    }
}
