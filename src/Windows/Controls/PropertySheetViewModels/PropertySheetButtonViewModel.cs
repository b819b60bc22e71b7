using System;
using Obrotro.Windows.Input;

namespace Obrotro.Windows.Controls.PropertySheetViewModels
{
    /// <summary>
    /// A button of a <see cref="PropertySheetViewModel"/>: a command of the execute and can-execute
    /// delegates, visible as the visibility delegate says.
    /// </summary>
    public class PropertySheetButtonViewModel : CommandViewModel
    {
        public PropertySheetButtonViewModel(
            Action<object> execute,
            Predicate<object> canExecute,
            Func<bool> isVisibleHandler)
            : base(null, new RelayCommand(execute, canExecute), isVisibleHandler)
        {
        }
    }
}
