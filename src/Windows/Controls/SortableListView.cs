/*
 * Turns a GridView-based ListView into one whose rows are sorted by clicking column headers, and
 * whose marked columns resize to fit their content. A header click picks a direction from the
 * remembered last column and direction, then UpdateSort asks the comparer to sort by the column's
 * property. It also installs the comparer as the CustomSort of the items' default view, refreshes
 * the items, notifies OnSortedCommand and swaps header templates. Attached properties on each
 * GridViewColumn supply the sort property name, an initial priority and direction, and the
 * auto-width flag. Initialization applies the preset sorts, and item or resize changes re-run the
 * auto-width pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Obrotro.Windows.Controls
{
    public class SortableListView : ListView
    {
        #region Members

        /// <summary>
        /// Column of the last successful sort. It stays null until UpdateSort completes once; while
        /// null, a first click always sorts ascending and template or sorter changes re-sort
        /// nothing.
        /// </summary>
        private GridViewColumn _lastColumnClicked;
        /// <summary>
        /// Direction of the last successful sort. It starts at the enum default, Ascending, and is
        /// only meaningful once _lastColumnClicked is set.
        /// </summary>
        private ListSortDirection _lastSortDirection;
        /// <summary>
        /// Fallback used whenever CustomListViewSorter is null, both when sorting and when a new
        /// ItemsSource is installed.
        /// </summary>
        private IListViewCustomComparer _defaultComparer = new ListViewDefaultComparer();

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CustomListViewSorterProperty =
            DependencyProperty.Register("CustomListViewSorter", typeof(IListViewCustomComparer), typeof(SortableListView));

        public static readonly DependencyProperty OnSortedCommandProperty =
            DependencyProperty.Register("OnSortedCommand", typeof(ICommand), typeof(SortableListView));

        /// <summary>
        /// The default comes from the static getter below, which runs once here during type
        /// initialization, so every instance shares that template unless it sets its own.
        /// </summary>
        public static readonly DependencyProperty NoSortingTemplateProperty =
            DependencyProperty.Register("NoSortingTemplate", typeof(DataTemplate), typeof(SortableListView),
                new FrameworkPropertyMetadata(DefaultNoSortingTemplate));

        public static readonly DependencyProperty AscendingSortingTemplateProperty =
            DependencyProperty.Register("AscendingSortingTemplate", typeof(DataTemplate), typeof(SortableListView),
                new FrameworkPropertyMetadata(DefaultAscendingSortingTemplate));

        public static readonly DependencyProperty DescendingSortingTemplateProperty =
            DependencyProperty.Register("DescendingSortingTemplate", typeof(DataTemplate), typeof(SortableListView),
                new FrameworkPropertyMetadata(DefaultDescendingSortingTemplate));

        /// <summary>
        /// Attached to a GridViewColumn to name the item property to sort by; when it is null or
        /// empty, UpdateSort falls back to the path of the column's DisplayMemberBinding.
        /// </summary>
        public static readonly DependencyProperty SortPropertyNameProperty =
             DependencyProperty.RegisterAttached("SortPropertyName", typeof(string), typeof(SortableListView));

        /// <summary>
        /// Only columns with a priority above zero (the int default) are sorted during
        /// initialization.
        /// </summary>
        public static readonly DependencyProperty SortPriorityProperty =
             DependencyProperty.RegisterAttached("SortPriority", typeof(int), typeof(SortableListView));

        /// <summary>
        /// Direction used for the initial sort of a column with a positive SortPriority; its
        /// default is Ascending.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
             DependencyProperty.RegisterAttached("SortDirection", typeof(ListSortDirection), typeof(SortableListView));

        /// <summary>
        /// Columns with this set to true are re-fitted to their content by ResetColumnWidths;
        /// dragging a column's resize gripper sets it back to false.
        /// </summary>
        public static readonly DependencyProperty AutoWidthProperty =
             DependencyProperty.RegisterAttached("AutoWidth", typeof(bool), typeof(SortableListView));

        #endregion

        #region Dependency Property Helper Methods
        #region CustomListViewSorter

        public IListViewCustomComparer CustomListViewSorter
        {
            get { return (IListViewCustomComparer)GetValue(CustomListViewSorterProperty); }
            set { SetValue(CustomListViewSorterProperty, value); }
        }
        #endregion

        #region OnSortedCommand

        public ICommand OnSortedCommand
        {
            get { return (ICommand)GetValue(OnSortedCommandProperty); }
            set { SetValue(OnSortedCommandProperty, value); }
        }

        #endregion

        #region NoSortingTemplate

        public DataTemplate NoSortingTemplate
        {
            get { return (DataTemplate)GetValue(NoSortingTemplateProperty); }
            set { SetValue(NoSortingTemplateProperty, value); }
        }

        private static DataTemplate DefaultNoSortingTemplate
        {
            get
            {
                // Header template with only the header text, used for columns that are not the
                // current sort column.
                var dockPanel = new FrameworkElementFactory(typeof(DockPanel));

                var textBlock = new FrameworkElementFactory(typeof(TextBlock));
                dockPanel.AppendChild(textBlock);
                // A binding without a path binds the TextBlock to the whole data context of the
                // template, which is the column header content.
                var headerBinding = new Binding();
                textBlock.SetBinding(TextBlock.TextProperty, headerBinding);

                return new DataTemplate
                {
                    VisualTree = dockPanel
                };
            }
        }
        #endregion

        #region AscendingSortingTemplate

        public DataTemplate AscendingSortingTemplate
        {
            get { return (DataTemplate)GetValue(AscendingSortingTemplateProperty); }
            set { SetValue(AscendingSortingTemplateProperty, value); }
        }

        private static DataTemplate DefaultAscendingSortingTemplate
        {
            get
            {
                var dockPanel = new FrameworkElementFactory(typeof(DockPanel));

                var textBlock = new FrameworkElementFactory(typeof(TextBlock));
                var headerBinding = new Binding();
                textBlock.SetBinding(TextBlock.TextProperty, headerBinding);
                dockPanel.AppendChild(textBlock);

                // The triangle runs through (10,5), (15,10) and (20,5), so its tip points down; it
                // is docked after the header text.
                var path = new FrameworkElementFactory(typeof(Path));
                path.SetValue(Shape.StrokeThicknessProperty, 0.7);
                path.SetValue(Shape.StrokeProperty, new SolidColorBrush(Colors.White));
                path.SetValue(Shape.FillProperty, new SolidColorBrush(Color.FromArgb(255, 154, 198, 255)));
                path.SetValue(Path.DataProperty, new PathGeometry
                {
                    Figures = new PathFigureCollection
                    {
                        new PathFigure
                        {
                            StartPoint = new Point(10, 5),
                            Segments = new PathSegmentCollection
                            {
                                new LineSegment { Point = new Point(15, 10) },
                                new LineSegment { Point = new Point(20, 5) },
                                new LineSegment { Point = new Point(10, 5) }
                            }
                        }
                    }
                });
                dockPanel.AppendChild(path);

                return new DataTemplate
                {
                    VisualTree = dockPanel
                };
            }
        }
        #endregion

        #region DescendingSortingTemplate

        public DataTemplate DescendingSortingTemplate
        {
            get { return (DataTemplate)GetValue(DescendingSortingTemplateProperty); }
            set { SetValue(DescendingSortingTemplateProperty, value); }
        }

        private static DataTemplate DefaultDescendingSortingTemplate
        {
            get
            {
                var dockPanel = new FrameworkElementFactory(typeof(DockPanel));

                var textBlock = new FrameworkElementFactory(typeof(TextBlock));
                var headerBinding = new Binding();
                textBlock.SetBinding(TextBlock.TextProperty, headerBinding);
                dockPanel.AppendChild(textBlock);

                // The mirror image of the ascending glyph: base along y=10 and tip at (15,5), so
                // it points up.
                var path = new FrameworkElementFactory(typeof(Path));
                path.SetValue(Shape.StrokeThicknessProperty, 0.7);
                path.SetValue(Shape.StrokeProperty, new SolidColorBrush(Colors.White));
                path.SetValue(Shape.FillProperty, new SolidColorBrush(Color.FromArgb(255, 154, 198, 255)));
                path.SetValue(Path.DataProperty, new PathGeometry
                {
                    Figures = new PathFigureCollection
                    {
                        new PathFigure
                        {
                            StartPoint = new Point(10, 10),
                            Segments = new PathSegmentCollection
                            {
                                new LineSegment { Point = new Point(20, 10) },
                                new LineSegment { Point = new Point(15, 5) },
                                new LineSegment { Point = new Point(10, 10) }
                            }
                        }
                    }
                });
                dockPanel.AppendChild(path);

                return new DataTemplate
                {
                    VisualTree = dockPanel
                };
            }
        }
        #endregion



        #region SortPropertyName

        public static string GetSortPropertyName(GridViewColumn obj)
        {
            return (string)obj.GetValue(SortPropertyNameProperty);
        }

        public static void SetSortPropertyName(GridViewColumn obj, string value)
        {
            obj.SetValue(SortPropertyNameProperty, value);
        }
        #endregion

        #region SortPriority

        public static int GetSortPriority(GridViewColumn obj)
        {
            return (int)obj.GetValue(SortPriorityProperty);
        }

        public static void SetSortPriority(GridViewColumn obj, int value)
        {
            obj.SetValue(SortPriorityProperty, value);
        }
        #endregion

        #region SortDirection

        public static ListSortDirection GetSortDirection(GridViewColumn obj)
        {
            return (ListSortDirection)obj.GetValue(SortDirectionProperty);
        }

        public static void SetSortDirection(GridViewColumn obj, ListSortDirection value)
        {
            obj.SetValue(SortDirectionProperty, value);
        }
        #endregion

        #region AutoWidth

        public static bool GetAutoWidth(GridViewColumn obj)
        {
            return (bool)obj.GetValue(AutoWidthProperty);
        }

        public static void SetAutoWidth(GridViewColumn obj, bool value)
        {
            obj.SetValue(AutoWidthProperty, value);
        }
        #endregion
        #endregion

        /// <summary>
        /// Click is a bubbling ButtonBase event, so clicks from any button inside the list arrive
        /// here; the cast and null checks keep only column headers tied to a column.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            var columnHeader = e.OriginalSource as GridViewColumnHeader;
            if (columnHeader == null || columnHeader.Column == null)
                return;

            UpdateSort(columnHeader.Column, GetSortingDirection(columnHeader.Column));
        }

        /// <summary>
        /// Changing a header template or the sorter re-applies the last sort with the same
        /// direction, so the header glyph and the row order use the new values at once.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == NoSortingTemplateProperty ||
                e.Property == AscendingSortingTemplateProperty ||
                e.Property == DescendingSortingTemplateProperty ||
                e.Property == CustomListViewSorterProperty)
            {
                if (_lastColumnClicked != null)
                    UpdateSort(_lastColumnClicked, _lastSortDirection);
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Does nothing at all, not even updating the remembered state, when no sort property name
        /// can be found from the attached property or the display binding.
        /// </summary>
        private void UpdateSort(GridViewColumn column, ListSortDirection sortDirection)
        {
            var sortPropertyName = GetSortPropertyName(column);

            if (string.IsNullOrEmpty(sortPropertyName))
            {
                var binding = column.DisplayMemberBinding as Binding;
                if (binding == null || binding.Path == null)
                    return;

                sortPropertyName = binding.Path.Path;

                if (string.IsNullOrEmpty(sortPropertyName))
                    return;
            }

            // The comparer is given the property and direction first, and only then installed and
            // refreshed, so the view sorts with the new settings.
            var comparer = CustomListViewSorter ?? _defaultComparer;

            comparer.SortBy(sortPropertyName, sortDirection);

            // Only a ListCollectionView accepts CustomSort; for other views the cast yields null
            // and only the refresh below runs.
            var collectionView = CollectionViewSource.GetDefaultView(ItemsSource) as ListCollectionView;
            if (collectionView != null)
            {
                collectionView.CustomSort = comparer;
            }

            Items.Refresh();

            // The command receives the comparer as its parameter, so the handler can read the
            // current sort settings.
            if (OnSortedCommand != null && OnSortedCommand.CanExecute(comparer))
            {
                OnSortedCommand.Execute(comparer);
            }

            // GetHeaderColumnsDataTemplate resets the previous column's header before
            // _lastColumnClicked is overwritten; if the same column is clicked again, that reset
            // is immediately replaced by the template returned here.
            column.HeaderTemplate = GetHeaderColumnsDataTemplate(sortDirection);
            _lastColumnClicked = column;
            _lastSortDirection = sortDirection;
        }

        #region override methods

        protected override void OnInitialized(EventArgs e)
        {
            //установка обработчика клика на заголовки колонок
            AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));

            // The last argument registers for handled events too, since the header's gripper Thumb
            // may mark its drag events handled before they reach the list.
            AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent,
                new RoutedEventHandler(GridViewColumnHeaderResizingHandler), true);

            //сортировка в соответствии с вручную проставленными свойствами сортировки
            var gridView = View as GridView;
            if (gridView != null)
            {
                // Columns are ordered from highest to lowest priority and sorted in that order, so
                // the column with the lowest positive priority is sorted last and ends up as the
                // remembered sort column with the glyph. For priorities 3 and 1, the column with 3
                // is sorted first and the column with 1 last.
                var columns = gridView.Columns
                    .Select(gridViewColumn => new { gridViewColumn, priority = GetSortPriority(gridViewColumn) })
                    .Where(a => a.priority > 0)
                    .OrderByDescending(a => a.priority)
                    .Select(a => a.gridViewColumn);

                foreach (var column in columns)
                {
                    UpdateSort(column, GetSortDirection(column));
                }
            }

            // Selects the first item once initialization is done.
            SelectedIndex = 0;

            ResetColumnWidths();

            base.OnInitialized(e);
        }

        #region autowidth extension

        /// <summary>
        /// Each change to the items re-fits the auto-width columns so new content is not clipped.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ResetColumnWidths();

            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Any manual drag on a column's resize gripper hands that column's width to the user by
        /// clearing its AutoWidth, then re-fits the others.
        /// </summary>
        private void GridViewColumnHeaderResizingHandler(object sender, RoutedEventArgs e)
        {
            var thumb = e.OriginalSource as System.Windows.Controls.Primitives.Thumb;
            if (thumb == null)
                return;

            // The gripper Thumb belongs to the header's control template, so its TemplatedParent
            // leads back to the header and its column.
            var gridViewColumnHeader = thumb.TemplatedParent as GridViewColumnHeader;
            if (gridViewColumnHeader == null)
                return;

            var column = gridViewColumnHeader.Column;
            if (column == null)
                return;

            SetAutoWidth(column, false);

            ResetColumnWidths();
        }

        private void ResetColumnWidths()
        {
            var gridView = View as GridView;
            if (gridView == null)
                return;

            foreach (var column in gridView.Columns)
            {
                if (GetAutoWidth(column))
                {
                    // Setting Width to NaN alone would raise no change when it is already NaN; the
                    // brief set to 0 forces a real change, so the GridView measures the column to
                    // fit its content again.
                    column.Width = 0;
                    column.Width = double.NaN;
                }
            }
        }

        #endregion
        #region custom sorter extension
        /// <summary>
        /// The default view of a collection is shared by every control bound to it, so the comparer
        /// is removed from the old view before being installed on the new one.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            var collectionView = CollectionViewSource.GetDefaultView(oldValue) as ListCollectionView;
            if (collectionView != null)
            {
                collectionView.CustomSort = null;
            }

            collectionView = CollectionViewSource.GetDefaultView(newValue) as ListCollectionView;
            if (collectionView != null)
            {
                collectionView.CustomSort = CustomListViewSorter ?? _defaultComparer;
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }
        #endregion
        #endregion

        #region helper methods
        /// <summary>
        /// Besides returning the template for the given direction, it gives the previously sorted
        /// column the plain header again.
        /// </summary>
        private DataTemplate GetHeaderColumnsDataTemplate(ListSortDirection sortDirection)
        {
            if (_lastColumnClicked != null)
                _lastColumnClicked.HeaderTemplate = NoSortingTemplate;

            switch (sortDirection)
            {
                case ListSortDirection.Ascending:
                    return AscendingSortingTemplate;

                case ListSortDirection.Descending:
                    return DescendingSortingTemplate;

                default:
                    return NoSortingTemplate;
            }
        }

        /// <summary>
        /// A different column always starts ascending; the same column toggles. For example,
        /// clicking A, A, B and then A gives Ascending, Descending, Ascending and Ascending again.
        /// </summary>
        private ListSortDirection GetSortingDirection(GridViewColumn column)
        {
            if (column != _lastColumnClicked)
                return ListSortDirection.Ascending;

            return _lastSortDirection == ListSortDirection.Ascending
                       ? ListSortDirection.Descending
                       : ListSortDirection.Ascending;
        }
        #endregion
    }
}
