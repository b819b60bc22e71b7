/*
 * Implements ICommand with an execute action and an optional predicate. When a predicate is given,
 * the command listens to CommandManager.RequerySuggested and raises CanExecuteChanged on each
 * requery. Bound controls then ask CanExecute again.
 */
namespace Obrotro.Windows.Input;

using System;
using System.Diagnostics;
using System.Windows.Input;

public class RelayCommand : ICommand
{
    private readonly Action<object> _execute;

    private readonly Predicate<object> _canExecute;

    /// <summary>
    /// Keeps the handler alive, since RequerySuggested holds handlers only weakly.
    /// </summary>
    private readonly EventHandler _requerySuggestedStrongReference;

    public RelayCommand(
        Action<object> execute)
        : this(execute, null)
    {
    }

    public RelayCommand(
        Action<object> execute,
        Predicate<object> canExecute)
    {
        // A null action is rejected at construction, so Execute never has to check it.
        if (execute == null)
        {
            throw new ArgumentNullException("execute");
        }

        _execute = execute;

        // Without a predicate CanExecute is always true, so nothing subscribes and
        // CanExecuteChanged is never raised by this class.
        if (canExecute != null)
        {
            _canExecute = canExecute;
            _requerySuggestedStrongReference = CommandManagerRequerySuggested;

            CommandManager.RequerySuggested += _requerySuggestedStrongReference;
        }
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
        // With no predicate this returns true; with one, it returns the predicate's answer for
        // this parameter.
        return (_canExecute == null) || _canExecute(parameter);
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        _execute(parameter);
    }

    private void CommandManagerRequerySuggested(object sender, EventArgs e)
    {
        OnCanExecuteChanged();
    }

    private void OnCanExecuteChanged()
    {
        if (CanExecuteChanged != null)
        {
            CanExecuteChanged.Invoke(this, EventArgs.Empty);
        }
    }
}
