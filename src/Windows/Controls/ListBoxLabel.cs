/*
 * Keeps a Label's Target pointing at the selected item of a ListBox, so the label's access key
 * moves focus to that item rather than to the whole list. Setting the attached value on a Label
 * subscribes a handler bound to that label to the list's SelectionChanged event, and each later
 * selection retargets the label.
 */
namespace Obrotro.Windows.Controls {
using System.Windows;
using System.Windows.Controls;


    public static class ListBoxLabel {

        public static readonly DependencyProperty TargetListBoxProperty =
            DependencyProperty.RegisterAttached("TargetListBox", typeof(ListBox), typeof(ListBoxLabel),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTargetListBoxChanged)));

        /// <summary>
        /// The accessors take a Label, and the change callback ignores any other element.
        /// </summary>
        public static ListBox GetTargetListBox(Label label) {
            return (ListBox)label.GetValue(TargetListBoxProperty);
        }

        public static void SetTargetListBox(Label label, ListBox listBox) {
            label.SetValue(TargetListBoxProperty, listBox);
        }

        class TargetListBoxChangedContext {
            readonly Label _label;

            public TargetListBoxChangedContext(Label label) {
                _label = label;
            }

            public void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
                ListBox listBox = sender as ListBox;
                if (listBox == null)
                    return;

                // The handler detaches itself lazily. Once the label has been pointed at another
                // list or cleared, the old list's next selection change removes the handler
                // instead of retargeting.
                ListBox newTargetListBox = GetTargetListBox(_label);
                if (newTargetListBox != listBox) {
                    listBox.SelectionChanged -= OnListBoxSelectionChanged;
                    return;
                }

                object item = listBox.SelectedItem;
                if (item == null) {
                    // With nothing selected, the list itself becomes the target.
                    _label.Target = listBox;
                    return;
                }

                // Under virtualization the item's container may not exist yet. Scrolling the item
                // into view can create it, and if it is still missing the list is used as the
                // target.
                UIElement container = listBox.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                if (container == null) {
                    listBox.ScrollIntoView(item);
                    container = listBox.ItemContainerGenerator.ContainerFromItem(item) as UIElement;
                }

                _label.Target = container ?? listBox;
            }
        }

        static void OnTargetListBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            Label label = d as Label;
            if (label == null)
                return;

            ListBox listBox = e.NewValue as ListBox;
            // Clearing the value subscribes nothing here; the old handler removes itself as
            // described above.
            if (listBox == null)
                return;

            TargetListBoxChangedContext context = new TargetListBoxChangedContext(label);
            listBox.SelectionChanged += context.OnListBoxSelectionChanged;
        }
    }
}
