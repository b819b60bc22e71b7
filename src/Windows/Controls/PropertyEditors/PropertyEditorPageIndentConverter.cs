/*
 * Turns an integer indent level into a width by multiplying it by a per-level width.
 */
namespace Obrotro.Windows.Controls.PropertyEditors {
using System;
using System.Windows.Data;
using System.Globalization;

    [ValueConversion(typeof(int), typeof(double), ParameterType = typeof(object))]
    public sealed class PropertyEditorPageIndentConverter : IValueConverter {

        const double DefaultIndentWidth = 16;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value must be an int. A value of 3 with no parameter gives 3 × 16 = 48.
            int indentCount = (int)value;
            double indentWidth = DefaultIndentWidth;
            // A double parameter is used as given. A string is parsed with the invariant culture,
            // so "1.5" means one and a half in any locale. Any other type keeps 16.
            if (parameter != null) {
                Type parameterType = parameter.GetType();
                if (parameterType == typeof(double)) {
                    indentWidth = (double)parameter;
                }
                else if (parameterType == typeof(string)) {
                    indentWidth = double.Parse((string)parameter, CultureInfo.InvariantCulture);
                }
            }
            return indentCount * indentWidth;
        }

        /// <summary>
        /// ConvertBack throws, so bindings must be one way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

    }

}
