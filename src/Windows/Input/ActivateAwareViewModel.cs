/*
 * Base for view models that react to becoming active or inactive.
 */
namespace Obrotro.Windows.Input;

using System.ComponentModel;

public abstract class ActivateAwareViewModel : INotifyPropertyChanged
{
    private bool _isActive;

    /// <summary>
    /// Setting IsActive to its current value does nothing. A real change raises PropertyChanged
    /// first, then calls OnActivated or OnDeactivated, so handlers of the event run before the
    /// subclass hook.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return _isActive;
        }

        set
        {
            if (_isActive != value)
            {
                _isActive = value;
                OnPropertyChanged("IsActive");

                if (_isActive)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }
            }
        }
    }

    /// <summary>
    /// Called after each change of IsActive to true; the base version does nothing.
    /// </summary>
    protected virtual void OnActivated()
    {
    }

    /// <summary>
    /// Called after each change of IsActive to false; the base version does nothing.
    /// </summary>
    protected virtual void OnDeactivated()
    {
    }

#region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

#endregion
}
