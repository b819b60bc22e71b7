/*
 * Lets a view close its Window by setting or binding the DialogResult attached property: the
 * change callback copies a non-null value into Window.DialogResult and then closes the window.
 */
using System.Windows;

namespace Obrotro.Windows.Controls
{
    /// <summary>
    /// Attached property that sets the DialogResult of a window and closes it once a value is assigned.
    /// </summary>
    public static class CloseOnFinish
    {
        /// <summary>
        /// The default is null, so a window that never sets the property is never closed by it.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?),
                                                typeof(CloseOnFinish), new FrameworkPropertyMetadata(null, DialogResultPropertyChanged));

        public static bool? GetDialogResult(Window obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }

        static void DialogResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
            {
                return;
            }

            // Non-Window targets and a null value are ignored, so setting the property back to
            // null does nothing.
            var dialogResult = GetDialogResult(window);
            if (!dialogResult.HasValue)
            {
                return;
            }

            window.DialogResult = dialogResult;
            window.Close();
        }
    }
}
