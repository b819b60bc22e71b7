using System;
using System.ComponentModel;
using Obrotro.Collections;
using System.Linq.Expressions;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Represents the properties that can be set based on the page level for each <see cref="WizardPage"/> for the buttons of the <see cref="Wizard"/>.
    /// </summary>
    public sealed class WizardPageButton : INotifyPropertyChanged
    {
        /// <exclude />
        public WizardPageButton(Action updatedAction)
        {
            this.PropertyBag = new PropertyBag();
            this.PropertyBag.PropertyChanged += (s, e) => this.OnPropertyChanged(e.PropertyName);
            this.UpdatedAction = updatedAction;
        }

        /// <summary>
        /// Gets or sets the is enabled flag of the wizard.
        /// </summary>
        public bool? IsEnabled
        {
            get { return this.PropertyBag.Get(() => this.IsEnabled); }
            set { this.PropertyBag.Set(() => this.IsEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the is visible flag of the wizard.
        /// </summary>
        public bool? IsVisible
        {
            get { return this.PropertyBag.Get(() => this.IsVisible); }
            set { this.PropertyBag.Set(() => this.IsVisible, value); }
        }

        /// <summary>
        /// Gets or sets the text of the wizard.
        /// </summary>
        public string Text
        {
            get { return this.PropertyBag.Get(() => this.Text); }
            set { this.PropertyBag.Set(() => this.Text, value); }
        }

        #region INotifyPropertyChanged Members

        /// <exclude />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <exclude />
        private void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "IsEnabled":
                case "IsVisible":
                case "Text":
                    this.UpdatedAction();
                    break;
            }
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private PropertyBag PropertyBag { get; set; }

        private Action UpdatedAction { get; set; }
    }
}
