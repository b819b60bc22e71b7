/*
 * Drives sequential navigation through a set of WizardPage pages using Back, Next, Finish and
 * Cancel buttons. Each button's execute callback first calls the selected page's own handler and
 * then the wizard-level function, and it stops as soon as either call yields false. Back and Next
 * then move to the nearest selectable page in their direction. Each update callback merges the
 * wizard button's settings with the selected page's button settings into the button's Actual
 * values. Changing SelectedPageIndex marks every page before the selected one as completed and
 * every other page as not completed.
 */
using System;
using System.Linq;
using Obrotro.Collections;
using System.Linq.Expressions;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    /// <summary>
    /// Provides a property editor that guides a user through a set of pages using sequential navigation.
    /// </summary>
    public sealed class Wizard : PropertyEditor
    {
        /// <summary>
        /// Intializes a new instance of <see cref="Wizard"/>.
        /// </summary>
        public Wizard()
        {
            this.BackButton = new PropertyEditorButton(ExecuteBack, true, true, Properties.Resources.WizardBackButtonText, UpdateBackButton);
            this.NextButton = new PropertyEditorButton(ExecuteNext, true, true, Properties.Resources.WizardNextButtonText, UpdateNextButton);
            this.FinishButton = new PropertyEditorButton(ExecuteFinish, false, true, Properties.Resources.WizardFinishButtonText, UpdateFinishButton);
            this.CancelButton = new PropertyEditorButton(ExecuteCancel, true, true, Properties.Resources.WizardCancelButtonText, UpdateCancelButton);
            // Pages are cast to WizardPage throughout this class, so the page type is fixed here.
            this.PageType = typeof(WizardPage);
            this.AllButtons = new[] { this.BackButton, this.NextButton, this.FinishButton, this.CancelButton };
            this.DefaultButtons = new[] { this.NextButton, this.FinishButton, this.CancelButton, this.BackButton };
            // Called only after all four buttons and both button arrays are assigned.
            this.SetInitializationComplete();
        }

        /// <summary>
        /// Gets the parameters for the back button of this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton BackButton { get; private set; }
        /// <summary>
        /// Gets the parameters for the next button of this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton NextButton { get; private set; }
        /// <summary>
        /// Gets the parameters for the finish button of this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton FinishButton { get; private set; }
        /// <summary>
        /// Gets the parameters for the cancel button of this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton CancelButton { get; private set; }

        /// <summary>
        /// Gets or sets the function that executes <see cref="BackButton"/>.
        /// </summary>
        public Func<Wizard, bool> BackFunc { get; set; }
        /// <summary>
        /// Gets the function that executes <see cref="NextButton"/>.
        /// </summary>
        public Func<Wizard, bool> NextFunc { get; set; }
        /// <summary>
        /// Gets the function that executes <see cref="FinishButton"/>.
        /// </summary>
        public Func<Wizard, bool> FinishFunc { get; set; }
        /// <summary>
        /// Gets the function that executes <see cref="CancelButton"/>.
        /// </summary>
        public Func<Wizard, bool> CancelFunc { get; set; }

        #region buttons

        private bool ExecuteBack()
        {
            // The page's handler can veto navigation before BackFunc is consulted. A false from
            // either call leaves the selection unchanged.
            if (this.SelectedWizardPage != null && !this.SelectedWizardPage.Back())
                return false;
            if (!PropertyEditorHelper.InvokeFunc(this.BackFunc, this, true))
                return false;
            // An unchanged index means no earlier page is selectable, and this is reported as a
            // failed back step.
            var pageIndex = this.GetSelectablePageIndexReverse();
            if (pageIndex == this.SelectedPageIndex)
                return false;
            this.SelectedPageIndex = pageIndex;
            return true;
        }

        private void UpdateBackButton()
        {
            // UpdateButton runs the page lambda only when a page is selected. Back is allowed only
            // if some earlier page is selectable, and computing that calls Update on each earlier
            // page it scans.
            this.UpdateButton(this.BackButton, () => this.SelectedWizardPage.BackButton, this.GetSelectablePageIndexReverse() != this.SelectedPageIndex);
        }

        private bool ExecuteNext()
        {
            if (this.SelectedWizardPage != null && !this.SelectedWizardPage.Next())
                return false;
            if (!PropertyEditorHelper.InvokeFunc(this.NextFunc, this, true))
                return false;
            var pageIndex = this.GetSelectablePageIndexForward();
            if (pageIndex == this.SelectedPageIndex)
                return false;
            this.SelectedPageIndex = pageIndex;
            return true;
        }

        private void UpdateNextButton()
        {
            // Next is allowed only if a later selectable page exists; as with Back, the scan
            // refreshes each page it visits.
            this.UpdateButton(this.NextButton, () => this.SelectedWizardPage.NextButton, this.GetSelectablePageIndexForward() != this.SelectedPageIndex);
        }

        private bool ExecuteFinish()
        {
            if (this.SelectedWizardPage != null && !this.SelectedWizardPage.Finish())
                return false;
            // Unlike Back and Next, Finish does not change the selected page. The result only
            // reports whether both handlers agreed.
            return PropertyEditorHelper.InvokeFunc(this.FinishFunc, this, true);
        }

        private void UpdateFinishButton()
        {
            // Finish and Cancel are always allowed at wizard level, so only the wizard and page
            // button settings can disable them.
            this.UpdateButton(this.FinishButton, () => this.SelectedWizardPage.FinishButton, true);
        }

        private bool ExecuteCancel()
        {
            if (this.SelectedWizardPage != null && !this.SelectedWizardPage.Cancel())
                return false;
            return PropertyEditorHelper.InvokeFunc(this.CancelFunc, this, true);
        }

        private void UpdateCancelButton()
        {
            this.UpdateButton(this.CancelButton, () => this.SelectedWizardPage.CancelButton, true);
        }

        private void UpdateButton(PropertyEditorButton ownerButton, Func<WizardPageButton> pageButtonFunc, bool isAllowed)
        {
            if (ownerButton == null)
                return;
            // These stay null when no page is selected, so only the wizard button's own settings
            // feed the helpers below.
            bool? isEnabled = null, isVisible = null;
            string text = null;
            if (this.SelectedWizardPage != null)
            {
                var pageButton = pageButtonFunc();
                isEnabled = pageButton.IsEnabled;
                isVisible = pageButton.IsVisible;
                text = pageButton.Text;
            }
            var actualIsEnabledValue = PropertyEditorHelper.GetEffectiveButtonEnabledValue(isAllowed, ownerButton.IsEnabled, ownerButton.IsVisible, isEnabled, isVisible);
            var actualIsVisibleValue = PropertyEditorHelper.GetEffectiveButtonVisibleValue(ownerButton.IsVisible, isVisible);
            var actualTextValue = PropertyEditorHelper.GetEffectiveButtonTextValue(ownerButton.DefaultText, ownerButton.Text, text);
            ownerButton.ActualIsEnabled = actualIsEnabledValue;
            ownerButton.ActualIsVisible = actualIsVisibleValue;
            ownerButton.ActualText = actualTextValue;
            // Runs after the Actual values are written, so it sees this button's new state.
            this.UpdateDefaultButton();
        }

        #endregion

        #region page navigation

        private WizardPage SelectedWizardPage
        {
            get { return (WizardPage)this.SelectedPage; }
        }

        private int GetSelectablePageIndexForward()
        {
            // -1 means no page is selected, and it is returned unchanged.
            if (this.SelectedPageIndex == -1)
                return -1;
            // look for a selectable page in forward direction
            var pageIndex = this.SelectedPageIndex;
            // Each page is updated before IsSelectable is read, so the flag reflects the page's
            // current state. Example: with pages 0 to 3, page 1 selected, page 2 not selectable
            // and page 3 selectable, the result is 3. When no later page is selectable, the
            // current index is returned.
            while (++pageIndex < this.Pages.Count)
            {
                var page = this.Pages[pageIndex];
                page.Update();
                if (page.IsSelectable)
                    return pageIndex;
            }
            return this.SelectedPageIndex;
        }

        private int GetSelectablePageIndexReverse()
        {
            if (this.SelectedPageIndex == -1)
                return -1;
            // look for a selectable page in reverse direction
            var pageIndex = this.SelectedPageIndex;
            // The post-decrement tests the index before stepping, so starting from page 2 this
            // visits page 1 and then page 0, and the loop ends without reaching a negative index.
            while (pageIndex-- > 0)
            {
                var page = this.Pages[pageIndex];
                page.Update();
                if (page.IsSelectable)
                    return pageIndex;
            }
            return this.SelectedPageIndex;
        }

        #endregion

        #region event handlers

        private void OnSelectedPageIndexChanged()
        {
            for (var i = 0; i < this.Pages.Count; ++i)
            {
                var page = (WizardPage)this.Pages[i];
                // Example: with page 2 selected, pages 0 and 1 become completed and pages 2 onward
                // are cleared. With no selection (-1), no page is completed. Each page then
                // recomputes its state from its own IsCompleted change.
                page.IsCompleted = i < this.SelectedPageIndex;
            }
        }

        #endregion

        #region hidden base members

        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "SelectedPageIndex":
                    // Completion flags are updated before the base handler runs, so listeners of
                    // SelectedPageIndex already see the new flags.
                    this.OnSelectedPageIndexChanged();
                    break;
            }
            base.OnPropertyChanged(propertyName);
        }

        #endregion
    }
}
