/*
 * Base class for a page hosted by a property editor. It keeps its properties in a PropertyBag and
 * re-raises the bag's change notifications as its own PropertyChanged events. Before raising the
 * event, OnPropertyChanged handles two names: a change to IsSelectable is reported to the owning
 * editor, and a change to IsSelected runs the subclass's selected or deselected hook. Content is
 * produced on demand through the subclass's InvokeContentFunc. Owner, IsSelected and State have
 * internal setters.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Obrotro.Collections;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public abstract class PropertyEditorPage : INotifyPropertyChanged
    {
        protected PropertyEditorPage()
        {
            PropertyBag = new PropertyBag();
            // Every change the bag reports goes through the virtual OnPropertyChanged, so derived
            // classes see it before subscribers do.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            IsSelectable = true;
        }

        public PropertyEditor Owner
        {
            get { return PropertyBag.Get(() => Owner); }
            internal set { PropertyBag.Set(() => Owner, value); }
        }

        public string Name
        {
            get { return PropertyBag.Get(() => Name); }
            set { PropertyBag.Set(() => Name, value); }
        }

        public string Title
        {
            get { return PropertyBag.Get(() => Title); }
            set { PropertyBag.Set(() => Title, value); }
        }

        public string InstructionText
        {
            get { return PropertyBag.Get(() => InstructionText); }
            set { PropertyBag.Set(() => InstructionText, value); }
        }

        /// <summary>
        /// When the stored value is null, the content function is called and its result is stored.
        /// If that result is also null, the function is called again on the next read.
        /// </summary>
        public object Content
        {
            get 
            {
                object value = PropertyBag.Get(() => Content);
                if (value == null)
                {
                    value = InvokeContentFunc();
                    PropertyBag.Set(() => Content, value);
                }

                return value; 
            }
            set { PropertyBag.Set(() => Content,  value); }
        }

        public int IndentLevel
        {
            get { return PropertyBag.Get(() => IndentLevel); }
            set { PropertyBag.Set(() => IndentLevel, value); }
        }

        public bool IsSelectable
        {
            get { return PropertyBag.Get(() => IsSelectable); }
            set { PropertyBag.Set(() => IsSelectable, value); }
        }

        public bool IsSelected
        {
            get { return PropertyBag.Get(() => IsSelected); }
            internal set { PropertyBag.Set(() => IsSelected, value); }
        }

        public PropertyEditorPageState State
        {
            get { return PropertyBag.Get(() => State); }
            internal set { PropertyBag.Set(() => State, value); }
        }

        protected PropertyBag PropertyBag { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract void Update();

        protected abstract object InvokeContentFunc();
        protected abstract void InvokeDeselectedAction();
        protected abstract void InvokeSelectedAction();

        /// <summary>
        /// The switch compares plain name strings, so it depends on the bag reporting the same
        /// names as these properties. The side effects run before PropertyChanged subscribers are
        /// notified.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "IsSelectable":
                    OnIsSelectableChanged();
                    break;
                case "IsSelected":
                    OnIsSelectedChanged();
                    break;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Lets derived pages tell the owning editor that a button needs refreshing. It does
        /// nothing while the page has no owner.
        /// </summary>
        protected void OnButtonUpdated()
        {
            if (Owner != null)
            {
                Owner.OnPageButtonUpdated();
            }
        }

        private void OnIsSelectableChanged()
        {
            if (Owner != null)
            {
                Owner.OnPageIsSelectableUpdated();
            }
        }

        /// <summary>
        /// Every change to IsSelected runs exactly one of the two abstract hooks: the selected hook
        /// when it becomes true, the deselected hook when it becomes false.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            if (IsSelected)
            {
                InvokeSelectedAction();
            }
            else
            {
                InvokeDeselectedAction();
            }
        }
    }
}
