/*
 * Hides an element when its bound string is null or empty, and shows it otherwise.
 */
namespace Obrotro.Windows.Controls.PropertyEditors
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;

    [ValueConversion(typeof(string), typeof(Visibility))]
    public sealed class PropertyEditorTextVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whitespace-only text counts as present and stays visible; a non-string value makes
            // the cast throw.
            string s = (string)value;
            return String.IsNullOrEmpty(s) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
