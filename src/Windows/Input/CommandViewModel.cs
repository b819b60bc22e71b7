/*
 * Wraps a command and its identifier with bindable display state kept in a property bag. The bag's
 * change notifications are re-raised as this object's PropertyChanged, so bindings see updates to
 * DisplayName, Description, ImageId, IsVisible and IsAsync. When a visibility handler is given,
 * the object listens to CommandManager.RequerySuggested and recomputes IsVisible on every requery.
 * Without one, IsVisible is set to true once and left to callers.
 */
using Obrotro.Collections;

namespace Obrotro.Windows.Input;

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Input;

public class CommandViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Backing store for every bindable property; the constructor forwards its change events.
    /// </summary>
    private readonly PropertyBag _propertyBag = new PropertyBag();

    /// <summary>
    /// A separator is an entry whose CommandId is null and whose command does nothing.
    /// </summary>
    public static CommandViewModel CreateSeparator()
    {
        return new CommandViewModel(null, new RelayCommand(o => { }));
    }

    public CommandViewModel(Enum commandId, ICommand command)
        : this(commandId, command, null)
    {
    }

    public CommandViewModel(
        Enum commandId,
        ICommand command,
        Func<bool> isVisibleHandler)
    {
        // Each bag change is re-raised under the same property name, with this object as the
        // sender that bindings see.
        _propertyBag.PropertyChanged +=
            delegate(object s, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(e.PropertyName);
            };

        CommandId = commandId;
        Command = command;
        IsVisibleHandler = isVisibleHandler;

        if (IsVisibleHandler != null)
        {
            // CommandManager.RequerySuggested keeps only weak references to its handlers, so the
            // delegate is stored here to keep it alive as long as this object is.
            RequerySuggestedStrongReference = CommandManagerRequerySuggested;

            CommandManager.RequerySuggested += RequerySuggestedStrongReference;
        }

        // Sets the starting IsVisible value before any requery happens.
        Update();
    }

    public Enum CommandId { get; private set; }

    public ICommand Command { get; private set; }

    public string DisplayName
    {
        get
        {
            return _propertyBag.Get(() => DisplayName);
        }
        set
        {
            _propertyBag.Set(() => DisplayName, value);
        }
    }

    public string Description
    {
        get
        {
            return _propertyBag.Get(() => Description);
        }
        set
        {
            _propertyBag.Set(() => Description, value);
        }
    }

    public Enum ImageId
    {
        get
        {
            return _propertyBag.Get(() => ImageId);
        }
        set
        {
            _propertyBag.Set(() => ImageId, value);
        }
    }

    public bool IsVisible
    {
        get
        {
            return _propertyBag.Get(() => IsVisible);
        }
        set
        {
            _propertyBag.Set(() => IsVisible, value);
        }
    }

    public bool IsAsync
    {
        get
        {
            return _propertyBag.Get(() => IsAsync);
        }
        set
        {
            _propertyBag.Set(() => IsAsync, value);
        }
    }

    private Func<bool> IsVisibleHandler { get; set; }

    private EventHandler RequerySuggestedStrongReference { get; set; }

    private void CommandManagerRequerySuggested(object sender, EventArgs e)
    {
        Update();
    }

    private void Update()
    {
        // With no handler IsVisible is true; otherwise it takes the handler's answer, so a handler
        // returning false on a requery hides the command.
        IsVisible = (IsVisibleHandler == null) || IsVisibleHandler();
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
