/*
 * Two converters choose how an item looks from its PropertyEditorPageState. One picks a brush and
 * the other a font weight, each from three values set on the converter instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Obrotro.Windows.Controls.PropertyEditors {

    [ValueConversion(typeof(PropertyEditorPageState), typeof(Brush))]
    public sealed class WizardOrientationPaneItemTextForegroundConverter : IValueConverter {
        /// <summary>
        /// A brush left unset stays null, and that null is what the binding receives.
        /// </summary>
        public Brush DefaultBrush { get; set; }
        public Brush CompletedBrush { get; set; }
        public Brush SelectedBrush { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            PropertyEditorPageState state = (PropertyEditorPageState)value;
            // Completed and Selected each get their own brush; every other state falls back to
            // DefaultBrush.
            if (state == PropertyEditorPageState.Completed) {
                return CompletedBrush;
            }
            else if (state == PropertyEditorPageState.Selected) {
                return SelectedBrush;
            }
            return DefaultBrush;
        }
        /// <summary>
        /// Back conversion throws, so bind one way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(PropertyEditorPageState), typeof(FontWeight))]
    public sealed class WizardOrientationPaneItemTextFontWeightConverter : IValueConverter {
        /// <summary>
        /// A weight left unset holds the FontWeight struct's default value.
        /// </summary>
        public FontWeight DefaultFontWeight { get; set; }
        public FontWeight CompletedFontWeight { get; set; }
        public FontWeight SelectedFontWeight { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // This uses the same mapping as the brush converter: Completed, then Selected, then
            // the default weight for any other state.
            PropertyEditorPageState state = (PropertyEditorPageState)value;
            if (state == PropertyEditorPageState.Completed) {
                return CompletedFontWeight;
            }
            else if (state == PropertyEditorPageState.Selected) {
                return SelectedFontWeight;
            }
            return DefaultFontWeight;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

}
