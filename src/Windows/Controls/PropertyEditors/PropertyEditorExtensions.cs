/*
 * Attached properties that move keyboard focus to an element when it loads, and that keep a
 * selector's selected item scrolled into view. Setting InitialFocus to true on an element, or
 * setting InitialFocusName to the name of one of its descendants, hooks the element's Loaded
 * event. The Loaded handler finds the target, which is either the element itself or the first
 * named descendant found depth-first, and passes it to SetInitialFocusInternal. That routine walks
 * up the visual tree to the nearest ancestor marked SingleInitialFocus and uses that ancestor's
 * InitialFocusProcessed flag, so only the first focus request under the ancestor takes effect.
 * AutoScrollSelectedItemIntoView hooks a Selector's SelectionChanged and SizeChanged events and
 * brings the selected item's container into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public static class PropertyEditorExtensions
    {
        /// <summary>
        /// Attached flag whose change callback adds or removes a Loaded handler, so focus is
        /// requested each time the element raises Loaded while the flag is true.
        /// </summary>
        public static readonly DependencyProperty InitialFocusProperty =
            DependencyProperty.RegisterAttached(
                "InitialFocus",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(InitialFocusChanged)));

        public static bool GetInitialFocus(DependencyObject dependencyObject)
        {
            return (bool) dependencyObject.GetValue(InitialFocusProperty);
        }

        public static void SetInitialFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(InitialFocusProperty, value);
        }

        /// <summary>
        /// The callback detaches for an old true value before it attaches for a new true value.
        /// Dependency property callbacks run only when the value actually changes, so setting true
        /// twice does not add a second handler. Targets that are not a FrameworkElement are
        /// ignored.
        /// </summary>
        private static void InitialFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = d as FrameworkElement;

            if (frameworkElement == null)
            {
                return;
            }

            if (e.OldValue != null && (bool)e.OldValue)
            {
                DisconnectInitialFocus(frameworkElement);
            }

            if (e.NewValue != null && (bool)e.NewValue)
            {
                ConnectInitialFocus(frameworkElement);
            }
        }

        private static void ConnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocus_Loaded;
        }

        private static void DisconnectInitialFocus(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocus_Loaded;
        }

        private static void InitialFocus_Loaded(object sender, RoutedEventArgs e)
        {
            SetInitialFocusInternal((UIElement)sender);
        }

        /// <summary>
        /// Attached name of the descendant to focus on load. Any non-null value attaches the Loaded
        /// handler, and the name is read again when Loaded fires rather than captured here.
        /// </summary>
        public static readonly DependencyProperty InitialFocusNameProperty =
            DependencyProperty.RegisterAttached(
                "InitialFocusName",
                typeof(string),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(
                    default(string),
                    new PropertyChangedCallback(InitialFocusNameChanged)));

        public static string GetInitialFocusName(DependencyObject dependencyObject)
        {
            return (string) dependencyObject.GetValue(InitialFocusNameProperty);
        }

        public static void SetInitialFocusName(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(InitialFocusNameProperty, value);
        }

        /// <summary>
        /// Changing one name to another removes the handler and adds it back, which leaves exactly
        /// one subscription. Setting the value to null only removes it.
        /// </summary>
        private static void InitialFocusNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = d as FrameworkElement;

            if (frameworkElement == null)
            {
                return;
            }

            if (e.OldValue != null)
            {
                DisconnectInitialFocusName(frameworkElement);
            }

            if (e.NewValue != null)
            {
                ConnectInitialFocusName(frameworkElement);
            }
        }

        private static void ConnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded += InitialFocusName_Loaded;
        }

        private static void DisconnectInitialFocusName(FrameworkElement frameworkElement)
        {
            frameworkElement.Loaded -= InitialFocusName_Loaded;
        }

        /// <summary>
        /// Searches the loaded element's visual descendants for the stored name. If no descendant
        /// matches, nothing is focused.
        /// </summary>
        private static void InitialFocusName_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject parent = (DependencyObject)sender;
            FrameworkElement child = FindChild(parent, GetInitialFocusName(parent));

            if (child != null)
            {
                SetInitialFocusInternal(child);
            }
        }

        /// <summary>
        /// Per-ancestor marker that SetInitialFocusInternal sets on the nearest SingleInitialFocus
        /// ancestor. Once it is true, later focus requests beneath that ancestor are dropped. It
        /// has no change callback, and this class only ever sets it to true.
        /// </summary>
        public static readonly DependencyProperty InitialFocusProcessedProperty =
            DependencyProperty.RegisterAttached(
                "InitialFocusProcessed",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(
                    false));

        public static bool GetInitialFocusProcessed(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(InitialFocusProcessedProperty);
        }

        public static void SetInitialFocusProcessed(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(InitialFocusProcessedProperty, value);
        }

        /// <summary>
        /// Attached flag that takes effect only on Selector targets. It follows the same
        /// detach-then-attach pattern as InitialFocus.
        /// </summary>
        public static readonly DependencyProperty AutoScrollSelectedItemIntoViewProperty =
            DependencyProperty.RegisterAttached(
                "AutoScrollSelectedItemIntoView",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(
                    false,
                    new PropertyChangedCallback(AutoScrollSelectedItemIntoViewChanged)));

        public static bool GetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject)
        {
            return (bool) dependencyObject.GetValue(AutoScrollSelectedItemIntoViewProperty);
        }

        public static void SetAutoScrollSelectedItemIntoView(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(AutoScrollSelectedItemIntoViewProperty, value);
        }

        private static void AutoScrollSelectedItemIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = d as Selector;

            if (selector == null)
            {
                return;
            }

            if (e.OldValue != null && (bool) e.OldValue)
            {
                DisconnectAutoScrollSelectedItemIntoView(selector);
            }

            if (e.NewValue != null && (bool) e.NewValue)
            {
                ConnectAutoScrollSelectedItemIntoView(selector);
            }
        }

        /// <summary>
        /// SizeChanged is hooked as well as SelectionChanged, so the selected item is brought back
        /// into view after the selector is resized.
        /// </summary>
        private static void ConnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged += AutoScrollSelectedItemIntoView_SelectionChanged;
            selector.SizeChanged += AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void DisconnectAutoScrollSelectedItemIntoView(Selector selector)
        {
            selector.SelectionChanged -= AutoScrollSelectedItemIntoView_SelectionChanged;
            selector.SizeChanged -= AutoScrollSelectedItemIntoView_SizeChanged;
        }

        private static void AutoScrollSelectedItemIntoView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        private static void AutoScrollSelectedItemIntoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AutoScrollSelectedItemIntoViewInternal((Selector)sender);
        }

        /// <summary>
        /// ContainerFromItem returns null when no container has been generated for the item, for
        /// example a virtualized item that is off screen. In that case nothing is scrolled.
        /// </summary>
        private static void AutoScrollSelectedItemIntoViewInternal(Selector selector)
        {
            object selectedItem = selector.SelectedItem;
            if (selectedItem != null)
            {
                FrameworkElement selectedContainer = selector.ItemContainerGenerator.ContainerFromItem(selectedItem) as FrameworkElement;
                if (selectedContainer != null)
                {
                    selectedContainer.BringIntoView();
                }
            }
        }

        /// <summary>
        /// Marks a focus scope: among the focus requests from elements at or below it, only the
        /// first one is honoured.
        /// </summary>
        public static readonly DependencyProperty SingleInitialFocusProperty =
            DependencyProperty.RegisterAttached(
                "SingleInitialFocus",
                typeof(bool),
                typeof(PropertyEditorExtensions),
                new FrameworkPropertyMetadata(
                    false));

        public static bool GetSingleInitialFocus(DependencyObject dependencyObject)
        {
            return (bool) dependencyObject.GetValue(SingleInitialFocusProperty);
        }

        public static void SetSingleInitialFocus(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(SingleInitialFocusProperty, value);
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree below parent that returns the first
        /// FrameworkElement whose Name equals childName. The parent itself is never tested.
        /// Example: if the parent's children are A, which contains B named "x", and then C named
        /// "x", the result is B, because A's subtree is searched before C.
        /// </summary>
        private static FrameworkElement FindChild(DependencyObject parent, string childName)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement frameworkElement = child as FrameworkElement;
                if (frameworkElement != null && frameworkElement.Name != null && frameworkElement.Name == childName)
                {
                    return frameworkElement;
                }
                else
                {
                    frameworkElement = FindChild(child, childName);
                    if (frameworkElement != null)
                    {
                        return frameworkElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The loop starts at element itself and stops at the nearest ancestor with
        /// SingleInitialFocus. If that scope is already processed, the request is dropped;
        /// otherwise the scope is marked and focusing continues. Outer scopes are neither checked
        /// nor marked, and without any scope focus is always attempted.
        /// </summary>
        private static void SetInitialFocusInternal(UIElement element)
        {
            DependencyObject parent;
            for (parent = element; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (GetSingleInitialFocus(parent))
                {
                    if (GetInitialFocusProcessed(parent))
                    {
                        return;
                    }

                    SetInitialFocusProcessed(parent, true);
                    break;
                }
            }

            // For an items control, focus goes to the container of the selected item. TreeView is
            // tested separately because it is not a Selector. If there is no selection, or no
            // container has been generated for it, the control itself is focused.
            ItemsControl itemsControl = element as ItemsControl;
            if (itemsControl != null)
            {
                object selectedItem = null;

                Selector selector = itemsControl as Selector;
                if (selector != null)
                {
                    selectedItem = selector.SelectedItem;
                }
                else
                {
                    TreeView treeView = itemsControl as TreeView;
                    if (treeView != null)
                    {
                        selectedItem = treeView.SelectedItem;
                    }
                }

                if (selectedItem != null)
                {
                    UIElement selectedContainer = (UIElement)itemsControl.ItemContainerGenerator.ContainerFromItem(selectedItem);
                    if (selectedContainer != null)
                    {
                        selectedContainer.Focus();
                        return;
                    }
                }

                element.Focus();
                return;
            }

            // A radio button is focused only when IsChecked is true. A value of false or null
            // leaves focus where it is.
            RadioButton radioButton = element as RadioButton;
            if (radioButton != null)
            {
                if (radioButton.IsChecked != null)
                {
                    if (radioButton.IsChecked.Value)
                    {
                        element.Focus();
                    }
                }
                return;
            }

            element.Focus();
            return;
        }
    }
}
