/*
 * Property editor with Accept, Apply and Cancel buttons. Each button's command goes first to the
 * sheet's selectable pages and then to a sheet-level delegate. Each Execute method asks the
 * selectable pages in order, stops at the first one that returns false, and calls the sheet's own
 * function only if every page agreed; an unset function counts as success. Each button's update
 * callback recomputes the button's actual enabled, visible and text values from its own settings,
 * with no page override, and then calls UpdateDefaultButton.
 */
using System;
using System.Linq;
using Obrotro.Properties;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public sealed class PropertySheet : PropertyEditor
    {
        /// <summary>
        /// Each button is built with its execute callback, default text resource and update
        /// callback. The page type and button lists are set before SetInitializationComplete is
        /// called.
        /// </summary>
        public PropertySheet()
        {
            AcceptButton = new PropertyEditorButton(
                ExecuteAccept,
                true,
                true,
                Resources.PropertySheetAcceptButtonText,
                UpdateAcceptButton);

            ApplyButton = new PropertyEditorButton(
                ExecuteApply,
                true,
                true,
                Resources.PropertySheetApplyButtonText,
                UpdateApplyButton);

            CancelButton = new PropertyEditorButton(
                ExecuteCancel,
                true,
                true,
                Resources.PropertySheetCancelButtonText,
                UpdateCancelButton);

            PageType = typeof(PropertySheetPage);
            AllButtons = new[] { AcceptButton, ApplyButton, CancelButton };
            DefaultButtons = new[] { AcceptButton, ApplyButton, CancelButton };

            SetInitializationComplete();
        }

        public PropertyEditorButton AcceptButton { get; private set; }

        public PropertyEditorButton ApplyButton { get; private set; }

        public PropertyEditorButton CancelButton { get; private set; }

        public Func<PropertySheet, bool> AcceptFunc { get; set; }

        public Func<PropertySheet, bool> ApplyFunc { get; set; }

        public Func<PropertySheet, bool> CancelFunc { get; set; }

        private bool ExecuteAccept()
        {
            // Pages with IsSelectable false are skipped. The Cast requires every selectable page
            // to be a PropertySheetPage. Example: with selectable pages A, B and C, where B's
            // AcceptFunc returns false, A and B run, C does not, and the sheet's AcceptFunc is
            // never called.
            var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Accept()))
            {
                return false;
            }

            if (!PropertyEditorHelper.InvokeFunc(AcceptFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateAcceptButton()
        {
            UpdateButton(AcceptButton);
        }

        private bool ExecuteApply()
        {
            // Uses the same all-pages-then-sheet order as ExecuteAccept, calling each page's
            // Apply.
            var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Apply()))
            {
                return false;
            }

            if (!PropertyEditorHelper.InvokeFunc(ApplyFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateApplyButton()
        {
            UpdateButton(ApplyButton);
        }

        private bool ExecuteCancel()
        {
            // Uses the same order again with Cancel, so any page can veto a cancel by returning
            // false.
            var pages = Pages.Where(x => x.IsSelectable).Cast<PropertySheetPage>();

            if (!pages.All(x => x.Cancel()))
            {
                return false;
            }

            if (!PropertyEditorHelper.InvokeFunc(CancelFunc, this, true))
            {
                return false;
            }

            return true;
        }

        private void UpdateCancelButton()
        {
            UpdateButton(CancelButton);
        }

        /// <summary>
        /// Both page values are passed as null, so the result depends only on the button. Enabled
        /// is IsEnabled and IsVisible together, visible is IsVisible, and text is Text unless Text
        /// is null or empty, in which case it is DefaultText. Example: IsEnabled true and IsVisible
        /// false give ActualIsEnabled false and ActualIsVisible false.
        /// </summary>
        private void UpdateButton(PropertyEditorButton ownerButton)
        {
            if (ownerButton == null)
            {
                return;
            }

            bool actualIsEnabled = PropertyEditorHelper.GetEffectiveButtonEnabledValue(
                    true,
                    ownerButton.IsEnabled,
                    ownerButton.IsVisible,
                    null,
                    null);
            bool actualIsVisible = PropertyEditorHelper.GetEffectiveButtonVisibleValue(
                    ownerButton.IsVisible,
                    null);
            string actualText = PropertyEditorHelper.GetEffectiveButtonTextValue(
                    ownerButton.DefaultText,
                    ownerButton.Text,
                    null);

            ownerButton.ActualIsEnabled = actualIsEnabled;
            ownerButton.ActualIsVisible = actualIsVisible;
            ownerButton.ActualText = actualText;

            UpdateDefaultButton();
        }
    }
}
