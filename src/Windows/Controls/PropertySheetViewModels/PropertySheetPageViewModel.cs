/*
 * Models one page of a property sheet or wizard whose button states, navigation results and
 * selection reactions are supplied from outside as delegates. Every button property and every On*
 * method routes through InvokeHandler, which calls the matching delegate when one is assigned and
 * otherwise returns a fixed default. That default is true for everything except Finish visibility,
 * which defaults to false. Setting IsSelected to a different value fires the Selected or
 * Deselected action. Handlers are read at the moment of each query, so they can be swapped at any
 * time.
 */
using System;
using System.Diagnostics;

namespace Obrotro.Windows.Controls.PropertySheetViewModels
{
    [DebuggerDisplay("Name = {Name}")]
    public class PropertySheetPageViewModel
    {
        /// <summary>
        /// Backing field for IsSelected; writing it directly skips the Selected and Deselected
        /// callbacks.
        /// </summary>
        private bool _isSelected;

        public PropertySheetPageViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsSelectable
        {
            // With no handler assigned, the page counts as selectable.
            get { return InvokeHandler(IsSelectableHandler, true); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                // Keeps a repeated assignment of the same value from firing callbacks again;
                // setting true twice calls Selected once.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // Runs after the field update, so OnSelectionChanged reads the new value
                    // through IsSelected when it picks the action.
                    OnSelectionChanged();
                }
            }
        }

        public bool IsBackButtonEnabled
        {
            get { return InvokeHandler(IsBackButtonEnabledHandler, true); }
        }

        public bool IsBackButtonVisible
        {
            get { return InvokeHandler(IsBackButtonVisibleHandler, true); }
        }

        public bool IsNextButtonEnabled
        {
            get { return InvokeHandler(IsNextButtonEnabledHandler, true); }
        }

        public bool IsNextButtonVisible
        {
            get { return InvokeHandler(IsNextButtonVisibleHandler, true); }
        }

        public bool IsFinishButtonEnabled
        {
            get { return InvokeHandler(IsFinishButtonEnabledHandler, true); }
        }

        public bool IsFinishButtonVisible
        {
            // The only query defaulting to false: with no handlers set, Finish is hidden while
            // Back, Next, Accept, Apply and Cancel are shown.
            get { return InvokeHandler(IsFinishButtonVisibleHandler, false); }
        }

        public bool IsAcceptButtonEnabled
        {
            get { return InvokeHandler(IsAcceptButtonEnabledHandler, true); }
        }

        public bool IsAcceptButtonVisible
        {
            get { return InvokeHandler(IsAcceptButtonVisibleHandler, true); }
        }

        public bool IsApplyButtonEnabled
        {
            get { return InvokeHandler(IsApplyButtonEnabledHandler, true); }
        }

        public bool IsApplyButtonVisible
        {
            get { return InvokeHandler(IsApplyButtonVisibleHandler, true); }
        }

        public bool IsCancelButtonEnabled
        {
            get { return InvokeHandler(IsCancelButtonEnabledHandler, true); }
        }

        public bool IsCancelButtonVisible
        {
            get { return InvokeHandler(IsCancelButtonVisibleHandler, true); }
        }

        /// <summary>
        /// Returns the BackHandler result, or true when no handler is set; what the result means is
        /// left to the caller and the handler.
        /// </summary>
        public bool OnBack()
        {
            return InvokeHandler(BackHandler, true);
        }

        public bool OnNext()
        {
            return InvokeHandler(NextHandler, true);
        }

        public bool OnFinish()
        {
            return InvokeHandler(FinishHandler, true);
        }

        public bool OnAccept()
        {
            return InvokeHandler(AcceptHandler, true);
        }

        public bool OnApply()
        {
            return InvokeHandler(ApplyHandler, true);
        }

        public bool OnCancel()
        {
            return InvokeHandler(CancelHandler, true);
        }

        /// <summary>
        /// Each handler starts as null, and a null handler falls back to the default given in the
        /// matching InvokeHandler call.
        /// </summary>
        public Func<bool> IsSelectableHandler { get; set; }

        public Func<bool> IsBackButtonEnabledHandler { get; set; }

        public Func<bool> IsBackButtonVisibleHandler { get; set; }

        public Func<bool> IsNextButtonEnabledHandler { get; set; }

        public Func<bool> IsNextButtonVisibleHandler { get; set; }

        public Func<bool> IsFinishButtonEnabledHandler { get; set; }

        public Func<bool> IsFinishButtonVisibleHandler { get; set; }

        public Func<bool> IsAcceptButtonEnabledHandler { get; set; }

        public Func<bool> IsAcceptButtonVisibleHandler { get; set; }

        public Func<bool> IsApplyButtonEnabledHandler { get; set; }

        public Func<bool> IsApplyButtonVisibleHandler { get; set; }

        public Func<bool> IsCancelButtonEnabledHandler { get; set; }

        public Func<bool> IsCancelButtonVisibleHandler { get; set; }

        public Func<bool> NextHandler { get; set; }

        public Func<bool> BackHandler { get; set; }

        public Func<bool> FinishHandler { get; set; }

        public Func<bool> AcceptHandler { get; set; }

        public Func<bool> ApplyHandler { get; set; }

        public Func<bool> CancelHandler { get; set; }

        /// <summary>
        /// Called when IsSelected changes from false to true; Deselected is called on the change
        /// back.
        /// </summary>
        public Action Selected { get; set; }

        public Action Deselected { get; set; }

        /// <summary>
        /// Shared by every query; an exception thrown by the handler propagates to the caller
        /// unchanged.
        /// </summary>
        private static bool InvokeHandler(Func<bool> handler, bool defaultValue)
        {
            if (handler != null)
            {
                return handler();
            }

            return defaultValue;
        }

        private void OnSelectionChanged()
        {
            // Chooses by the already-updated state, so true picks Selected and false picks
            // Deselected; an unassigned action is skipped.
            Action action = IsSelected ? Selected : Deselected;
            if (action != null)
            {
                action();
            }
        }    
    }
}
