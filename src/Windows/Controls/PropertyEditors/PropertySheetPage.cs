/*
 * Page type used by PropertySheet, where each lifecycle hook is an optional delegate property that
 * is invoked with the page itself. Accept, Apply and Cancel return true when their function is
 * unset, so a page without handlers never blocks the sheet. When ContentFunc is unset, the content
 * is null. State follows IsSelected: it is recomputed whenever IsSelected changes and on each
 * Update call, before UpdateAction runs.
 */
using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    public sealed class PropertySheetPage : PropertyEditorPage
    {
        public PropertySheetPage()
        {
        }

        /// <summary>
        /// Typed view of the base Owner. It returns null while the page has no owner, and the cast
        /// throws if the owner is not a PropertySheet.
        /// </summary>
        public new PropertySheet Owner
        {
            get { return (PropertySheet) base.Owner; }
        }

        public Func<PropertySheetPage, bool> AcceptFunc { get; set; }

        public Func<PropertySheetPage, bool> ApplyFunc { get; set; }

        public Func<PropertySheetPage, bool> CancelFunc { get; set; }

        public Action<PropertySheetPage> UpdateAction { get; set; }

        public override void Update()
        {
            UpdateState();
            PropertyEditorHelper.InvokeAction(UpdateAction, this);
        }

        public Func<PropertySheetPage, object> ContentFunc { get; set; }

        public Action<PropertySheetPage> DeselectedAction { get; set; }

        public Action<PropertySheetPage> SelectedAction { get; set; }

        protected override object InvokeContentFunc()
        {
            return PropertyEditorHelper.InvokeFunc(ContentFunc, this, null);
        }

        protected override void InvokeDeselectedAction()
        {
            PropertyEditorHelper.InvokeAction(DeselectedAction, this);
        }

        protected override void InvokeSelectedAction()
        {
            PropertyEditorHelper.InvokeAction(SelectedAction, this);
        }

        internal bool Accept()
        {
            return PropertyEditorHelper.InvokeFunc(AcceptFunc, this, true);
        }

        internal bool Apply()
        {
            return PropertyEditorHelper.InvokeFunc(ApplyFunc, this, true);
        }

        internal bool Cancel()
        {
            return PropertyEditorHelper.InvokeFunc(CancelFunc, this, true);
        }

        /// <summary>
        /// State is updated before the base class runs the selected or deselected hook and raises
        /// PropertyChanged, so both of them see the new State.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "IsSelected":
                    UpdateState();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void UpdateState()
        {
            State = IsSelected ? PropertyEditorPageState.Selected : PropertyEditorPageState.Default;
        }
    }
}
