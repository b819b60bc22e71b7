/*
 * Lets a Label follow the selection of a TreeView through an attached property. Setting the
 * property on a label subscribes a small handler object to that tree's SelectedItemChanged event.
 * On each selection change, the handler points the label's Target at the selected item's
 * container. It falls back to the tree itself when nothing is selected or no container is found.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Provides an attached property that you can bind to the label of a TreeView.
    /// </summary>
    public static class TreeViewLabel
    {
        /// <summary>
        /// Get the TargetTreeView Attached Property
        /// </summary>
        /// <returns>
        /// <see cref="System.Windows.Controls.TreeView"/>
        /// </returns>
        public static System.Windows.Controls.TreeView GetTargetTreeView(Label label)
        {
            return (TreeView)label.GetValue(TargetTreeViewProperty);
        }

        /// <summary>
        /// Set the TargetTreeView Attached Property
        /// </summary>
        public static void SetTargetTreeView(Label label, TreeView treeView)
        {
            label.SetValue(TargetTreeViewProperty, treeView);
        }
        /// <summary>
        /// Identifies the attached TargetTreeView dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetTreeViewProperty = DependencyProperty.RegisterAttached(
            "TargetTreeView",
            typeof(TreeView),
            typeof(TreeViewLabel),
            new FrameworkPropertyMetadata(null, OnTargetTreeViewChanged));

        /// <summary>
        /// Called when the TargetTreeView property changes.
        /// </summary>
        static void OnTargetTreeViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var label = d as Label;
            // Attaching the property to anything other than a Label, or clearing its value,
            // subscribes nothing. A handler on a previous tree is left to remove itself.
            if (label == null)
                return;
            var treeView = e.NewValue as TreeView;
            if (treeView == null)
                return;
            // The context object keeps the label, so each subscribed handler can check which tree
            // the label currently targets.
            var context = new TargetTreeViewChangedContext(label);
            treeView.SelectedItemChanged += context.OnTreeViewSelectionChanged;
        }

        #region TargetTreeViewChangedContext Class

        class TargetTreeViewChangedContext
        {
            readonly Label _label;
            public TargetTreeViewChangedContext(Label label)
            {
                this._label = label;
            }

            public void OnTreeViewSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
            {
                var treeView = sender as TreeView;
                if (treeView == null)
                    return;
                var labelTreeView = TreeViewLabel.GetTargetTreeView(this._label);
                // Detaching happens lazily, on the first event after the label was pointed at
                // another tree or at none.
                if (labelTreeView != treeView)
                {
                    treeView.SelectedItemChanged -= OnTreeViewSelectionChanged;
                    return;
                }
                var item = treeView.SelectedItem;
                if (item == null)
                {
                    this._label.Target = treeView;
                    return;
                }
                // ContainerFromItem uses the tree's own generator, which holds only top-level
                // items. A nested selection therefore yields null, and the tree view becomes the
                // target.
                var treeViewItem = treeView.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                this._label.Target = treeViewItem ?? treeView;
            }
        }

        #endregion
    }
}
