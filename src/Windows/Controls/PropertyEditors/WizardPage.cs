using System;
using Obrotro.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Represents a single visual page within a <see cref="Wizard"/>.
    /// </summary>
    public sealed class WizardPage : PropertyEditorPage
    {
        /// <summary>
        /// Intializes a new instance of <see cref="WizardPage"/>.
        /// </summary>
        public WizardPage()
        {
            this.BackButton = new WizardPageButton(this.OnButtonUpdated);
            this.NextButton = new WizardPageButton(this.OnButtonUpdated);
            this.FinishButton = new WizardPageButton(this.OnButtonUpdated);
            this.CancelButton = new WizardPageButton(this.OnButtonUpdated);
        }

        /// <summary>
        /// Gets the wizard that owns this page.
        /// </summary>
        public new Wizard Owner
        {
            get { return (Wizard)base.Owner; }
        }

        /// <summary>
        /// Gets a value indicating whether this page has been completed.
        /// </summary>
        public bool IsCompleted
        {
            get { return this.PropertyBag.Get(() => this.IsCompleted); }
            internal set { this.PropertyBag.Set(() => this.IsCompleted, value); }
        }

        /// <summary>
        /// Gets the page level settings for the <see cref="Wizard.BackButton"/> for the <see cref="Wizard"/> that owns this page.
        /// </summary>
        public WizardPageButton BackButton { get; private set; }
        /// <summary>
        /// Gets the page level settings for the <see cref="Wizard.NextButton"/> for the <see cref="Wizard"/> that owns this page.
        /// </summary>
        public WizardPageButton NextButton { get; private set; }
        /// <summary>
        /// Gets the page level settings for the <see cref="Wizard.FinishButton"/> for the <see cref="Wizard"/> that owns this page.
        /// </summary>
        public WizardPageButton FinishButton { get; private set; }
        /// <summary>
        /// Gets the page level settings for the <see cref="Wizard.CancelButton"/> for the <see cref="Wizard"/> that owns this page.
        /// </summary>
        public WizardPageButton CancelButton { get; private set; }

        #region properties

        /// <summary>
        /// Gets or sets the function that executes the next button.
        /// </summary>
        public Func<WizardPage, bool> NextFunc { get; set; }

        /// <summary>
        /// Gets or sets the function that executes the back button.
        /// </summary>
        public Func<WizardPage, bool> BackFunc { get; set; }

        /// <summary>
        /// Gets or sets the function that executes the finish button.
        /// </summary>
        public Func<WizardPage, bool> FinishFunc { get; set; }

        /// <summary>
        /// Gets or sets the function that executes the cancel button.
        /// </summary>
        public Func<WizardPage, bool> CancelFunc { get; set; }

        /// <summary>
        /// Gets or sets the function executed to check if the page is completed or not.
        /// </summary>
        public Action<WizardPage> UpdateAction { get; set; }

        /// <summary>
        /// Updates the state of this page based on <see cref="IsCompleted"/> and whether the page is selected.
        /// This method invokes the <see cref="UpdateAction"/> if <see cref="UpdateAction"/> is not null.
        /// </summary>
        public override void Update()
        {
            this.UpdateState();
            PropertyEditorHelper.InvokeAction(this.UpdateAction, this);
        }

        /// <summary>
        /// Gets or sets the func that is invoked to get the content for this page.
        /// </summary>
        /// <returns>Returns the content for this page.</returns>
        /// <remarks>This is the equivalent of the <see cref="ContentPresenter"/>.<see cref="ContentPresenter.Content"/> property.</remarks>
        public Func<WizardPage, object> ContentFunc { get; set; }

        /// <summary>
        /// Sets or sets the <see cref="Action{WizardPage}"/> to be invoked after the current <see cref="WizardPage"/> object
        /// is deselected.
        /// </summary>
        /// <returns>Returns the <see cref="Action{WizardPage}"/>.</returns>
        public Action<WizardPage> DeselectedAction { get; set; }
        /// <summary>
        /// Sets or sets the <see cref="Action{WizardPage}"/> to be invoked after the current <see cref="WizardPage"/> object
        /// is selected.
        /// </summary>
        /// <returns>Returns the <see cref="Action{WizardPage}"/>.</returns>
        public Action<WizardPage> SelectedAction { get; set; }

        #endregion

        #region function/method aggregators

        internal bool Back()
        {
            return PropertyEditorHelper.InvokeFunc(this.BackFunc, this, true);
        }

        internal bool Next()
        {
            return PropertyEditorHelper.InvokeFunc(this.NextFunc, this, true);
        }

        internal bool Finish()
        {
            return PropertyEditorHelper.InvokeFunc(this.FinishFunc, this, true);
        }

        internal bool Cancel()
        {
            return PropertyEditorHelper.InvokeFunc(this.CancelFunc, this, true);
        }

        #endregion

        #region hidden base members

        /// <exclude />
        protected override object InvokeContentFunc()
        {
            return PropertyEditorHelper.InvokeFunc(this.ContentFunc, this, null);
        }

        /// <exclude />
        protected override void InvokeDeselectedAction()
        {
            PropertyEditorHelper.InvokeAction(this.DeselectedAction, this);
        }

        /// <exclude />
        protected override void InvokeSelectedAction()
        {
            PropertyEditorHelper.InvokeAction(this.SelectedAction, this);
        }

        /// <exclude />
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "IsSelected":
                case "IsCompleted":
                    this.UpdateState();
                    break;
            }
            base.OnPropertyChanged(propertyName);
        }

        #endregion

        #region private

        private void UpdateState()
        {
            this.State = this.IsCompleted ? PropertyEditorPageState.Completed : this.IsSelected ? PropertyEditorPageState.Selected : PropertyEditorPageState.Default;
        }

        #endregion
    }
}
