/*
 * Runs a multi-page property editor: it owns an ordered list of pages, tracks which page is
 * selected, and refreshes the pages and their command buttons when either changes. Values live in
 * a PropertyBag, whose change notices pass through OnPropertyChanged before being raised as this
 * object's PropertyChanged. Edits to the page list go through hooks that claim or release page
 * ownership and drop the selection when the selected slot is touched. A derived editor sets
 * PageType before adding pages, and sets AllButtons and DefaultButtons before calling
 * SetInitializationComplete.
 */
namespace Obrotro.Windows.Controls.PropertyEditors {
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Obrotro.Collections;

    public abstract class PropertyEditor : INotifyPropertyChanged {

        protected PropertyEditor() {
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            // The pane flags are set before Pages exists. Their change notices reach
            // UpdateDefaultButton, which returns early because initialization is not yet complete.
            IsOrientationPaneVisible = true;
            IsNavigationPaneVisible = true;
            Pages = new PropertyEditorPageCollection(PagesCleared, PageInserted, PageRemoved, PageSet);
            // The page hooks run before the list changes; once it has, the index follows the
            // selected page and the buttons are updated over the new list.
            ((INotifyCollectionChanged)Pages).CollectionChanged += (s, e) => {
                // Writes the index straight into the bag rather than through the setter, so the
                // page keeps its IsSelected flag. For example, inserting a page at 0 while index 2
                // is selected moves the stored index to 3.
                PropertyBag.Set<int>(() => this.SelectedPageIndex, Pages.IndexOf(SelectedPage));
                Update();
            };
            // Uses the full setter so the editor starts with no page selected; the UpdateButtons
            // call inside it does nothing yet.
            SelectedPageIndex = -1;
        }

        /// <summary>
        /// Refreshes everything, then selects the first selectable page, or none. For pages
        /// [unselectable, selectable, selectable] the index becomes 1.
        /// </summary>
        public void Start() {
            Update();
            bool isPageSelected = false;
            for (int i=0; i < Pages.Count; i++) {
                if (Pages[i].IsSelectable) {
                    SelectedPageIndex = i;
                    isPageSelected = true;
                    break;
                }
            }
            if (isPageSelected == false) {
                SelectedPageIndex = -1;
            }
        }

        public bool IsOrientationPaneVisible {
            get { return PropertyBag.Get<bool>(() => this.IsOrientationPaneVisible); }
            set { PropertyBag.Set<bool>(() => this.IsOrientationPaneVisible, value); }
        }

        public bool IsNavigationPaneVisible {
            get { return PropertyBag.Get<bool>(() => this.IsNavigationPaneVisible); }
            set { PropertyBag.Set<bool>(() => this.IsNavigationPaneVisible, value); }
        }

        public IList<PropertyEditorPage> Pages { get; private set; }

        public PropertyEditorPage SelectedPage {
            get { return PropertyBag.Get<PropertyEditorPage>(() => this.SelectedPage); }
            set {
                int newPageIndex;
                if (value == null) {
                    newPageIndex = -1;
                }
                else {
                    // A page not found in Pages is rejected here; SelectPage then also rejects a
                    // page whose IsSelectable is false.
                    newPageIndex = Pages.IndexOf(value);
                    if (newPageIndex == -1)
                        throw new ArgumentOutOfRangeException("value");
                }
                SelectPage(value, newPageIndex);
            }
        }

        public int SelectedPageIndex {
            get { return PropertyBag.Get<int>(() => this.SelectedPageIndex); }
            set {
                // The accepted range is -1 to Count - 1. With three pages, 3 throws and -1 means
                // no selection.
                if (value < -1 || value >= Pages.Count)
                    throw new ArgumentOutOfRangeException("value");
                PropertyEditorPage newPage = (value == -1) ? null : this.Pages[value];
                SelectPage(newPage, value);
            }
        }

        public void Update() {
            foreach (PropertyEditorPage page in Pages) {
                page.Update();
            }
            UpdateButtons();
        }

        protected PropertyBag PropertyBag { get; private set; }
        protected Type PageType { get; set; }
        protected IEnumerable<PropertyEditorButton> AllButtons { get; set; }
        protected IEnumerable<PropertyEditorButton> DefaultButtons { get; set; }

        /// <summary>
        /// Before this call every button update is skipped, so AllButtons and DefaultButtons can
        /// stay unset until here.
        /// </summary>
        protected void SetInitializationComplete() {
            IsInitializationComplete = true;
            Update();
        }

        private bool IsInitializationComplete {
            get;
            set;
        }

        protected void UpdateButtons() {
            if (IsInitializationComplete == false)
                return;
            foreach (PropertyEditorButton button in AllButtons) {
                button.Update();
            }
        }

        protected void UpdateDefaultButton() {
            if (IsInitializationComplete == false)
                return;

            // When the navigation pane is hidden, no button is default. Otherwise the first
            // enabled button in DefaultButtons wins: [Next disabled, Finish enabled] makes Finish
            // the default.
            PropertyEditorButton defaultButtonLocal = (IsNavigationPaneVisible) ? DefaultButtons.FirstOrDefault(x => x.ActualIsEnabled) : null;

            // The other buttons are cleared before the winner is set, so two buttons are never
            // flagged at once.
            foreach (PropertyEditorButton button in DefaultButtons.Where(x => x != defaultButtonLocal)) {
                button.IsDefault = false;
            }
            if (defaultButtonLocal != null) {
                defaultButtonLocal.IsDefault = true;
            }
        }

        internal void OnPageButtonUpdated() {
            UpdateButtons();
        }

        internal void OnPageIsSelectableUpdated() {
            // A selected page that has become unselectable loses the selection before the buttons
            // refresh.
            if (SelectedPage != null && SelectedPage.IsSelectable == false) {
                SelectedPageIndex = -1;
            }
            UpdateButtons();
        }

        private void SelectPage(PropertyEditorPage newPage, int newPageIndex) {
            if (newPage != null && newPage.IsSelectable == false) {
                throw new InvalidOperationException();
            }

            // The old page is flagged off before the new page is stored and flagged on.
            PropertyEditorPage oldPage = this.SelectedPage;
            if (oldPage != null) {
                oldPage.IsSelected = false;
            }

            PropertyBag.Set<PropertyEditorPage>(() => this.SelectedPage, newPage);
            PropertyBag.Set<int>(() => this.SelectedPageIndex, newPageIndex);

            if (newPage != null) {
                newPage.IsSelected = true;
            }
            UpdateButtons();
        }

        private void PagesCleared() {
            // This runs before the list is cleared, so Pages still holds every page that must be
            // released.
            SelectedPageIndex = -1;
            SetOwner(this.Pages, null);
            Update();
        }

        private void PageInserted(int index, PropertyEditorPage page) {
            // Inserting at the selected slot drops the selection. For inserts elsewhere, the
            // collection-changed handler corrects the index afterwards.
            if (index == SelectedPageIndex) {
                SelectedPageIndex = -1;
            }
            SetOwner(new PropertyEditorPage[] { page }, this);
            // This Update sees the old list; the collection-changed handler runs Update again
            // after the insert.
            Update();

        }

        private void PageRemoved(int index) {
            if (index == SelectedPageIndex) {
                SelectedPageIndex = -1;
            }
            // Pages[index] is still the outgoing page, because the hook runs before the removal.
            SetOwner(new PropertyEditorPage[] { this.Pages[index] }, null);
            Update();
        }

        private void PageSet(int index, PropertyEditorPage page) {
            // The incoming page is claimed first, so an owned page or a page of the wrong type
            // throws before the selection or the outgoing page is touched. The outgoing page,
            // still at Pages[index], is released afterwards.
            SetOwner(new PropertyEditorPage[] { page }, this);
            if (index == SelectedPageIndex) {
                SelectedPageIndex = -1;
            }
            SetOwner(new PropertyEditorPage[] { this.Pages[index] }, null);
            Update();
        }

        private void SetOwner(IEnumerable<PropertyEditorPage> pages, PropertyEditor owner) {
            // Every page is checked before any Owner is written, so one bad page leaves all owners
            // unchanged. Releasing (owner null) checks nothing.
            if (owner != null) {
                foreach (PropertyEditorPage page in pages) {
                    if (page.Owner != null) {
                        throw new InvalidOperationException();
                    }
                    if (PageType.IsAssignableFrom(page.GetType()) == false) {
                        throw new InvalidOperationException();
                    }
                }
            }
            foreach (PropertyEditorPage page in pages) {
                page.Owner = owner;
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) {
            switch (propertyName) {
                // Toggling the navigation pane recomputes the default button before listeners hear
                // of the change.
                case "IsNavigationPaneVisible":
                    UpdateDefaultButton();
                    break;
            }            
            if (this.PropertyChanged != null) {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }

    /// <summary>
    /// Keeps the requested IsEnabled, IsVisible and Text apart from the Actual values, which only
    /// internal code sets. The command and the default-button choice read ActualIsEnabled.
    /// </summary>
    public sealed class PropertyEditorButton : INotifyPropertyChanged {

        internal PropertyEditorButton(Func<bool> executeFunc, bool defaultIsEnabled, bool defaultIsVisible, string defaultText, Action updatedAction) {
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);

            // These are assigned before IsEnabled and IsVisible because setting those invokes
            // UpdatedAction, and any change to ActualIsEnabled calls into Command.
            DefaultText = defaultText;
            UpdatedAction = updatedAction;
            // CanExecute reads ActualIsEnabled on each call, so it follows later changes.
            Command = new PropertyEditorButtonCommand(executeFunc, () => this.ActualIsEnabled);
            IsEnabled = defaultIsEnabled;
            IsVisible = defaultIsVisible;
        }

        public bool IsEnabled {
            get { return PropertyBag.Get<bool>(() => this.IsEnabled); }
            set { PropertyBag.Set<bool>(() => this.IsEnabled, value); }
        }

        public bool IsVisible {
            get { return PropertyBag.Get<bool>(() => this.IsVisible); }
            set { PropertyBag.Set<bool>(() => this.IsVisible, value); }
        }

        public string Text {
            get { return PropertyBag.Get<string>(() => this.Text); }
            set { PropertyBag.Set<string>(() => this.Text, value); }
        }

        internal string DefaultText {
            get;
            private set;
        }

        public bool ActualIsEnabled {
            get { return PropertyBag.Get<bool>(() => this.ActualIsEnabled); }
            internal set { PropertyBag.Set<bool>(() => this.ActualIsEnabled, value); }
        }

        public bool ActualIsVisible {
            get { return PropertyBag.Get<bool>(() => this.ActualIsVisible); }
            internal set { PropertyBag.Set<bool>(() => this.ActualIsVisible, value); }
        }

        public string ActualText {
            get { return PropertyBag.Get<string>(() => this.ActualText); }
            internal set { PropertyBag.Set<string>(() => this.ActualText, value); }
        }

        public bool IsDefault {
            get { return PropertyBag.Get<bool>(() => this.IsDefault); }
            internal set { PropertyBag.Set<bool>(() => this.IsDefault, value); }
        }

        /// <summary>
        /// Runs executeFunc directly and returns its result, without checking ActualIsEnabled.
        /// </summary>
        public bool Execute() {
            return ((PropertyEditorButtonCommand)Command).Execute();
        }

        public ICommand Command { get; private set; }

        internal void Update() {
            this.UpdatedAction.Invoke();
        }

        PropertyBag PropertyBag { get; set; }
        Action UpdatedAction { get; set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            // A change to a requested value invokes UpdatedAction. A change to ActualIsEnabled
            // raises the command's CanExecuteChanged, so bound controls query CanExecute again.
            switch (propertyName) {
                case "IsEnabled":
                case "IsVisible":
                case "Text":
                    this.UpdatedAction.Invoke();
                    break;
                case "ActualIsEnabled":
                    ((PropertyEditorButtonCommand)Command).Update();
                    break;
            }
            if (this.PropertyChanged != null) {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }

    /// <summary>
    /// Adapts two delegates to ICommand; the command parameter is ignored throughout.
    /// </summary>
    internal sealed class PropertyEditorButtonCommand : System.Windows.Input.ICommand {

        public PropertyEditorButtonCommand(Func<bool> executeFunc, Func<bool> canExecuteFunc) {
            this.ExecuteFunc = executeFunc;
            this.CanExecuteFunc = canExecuteFunc;
        }

        Func<bool> ExecuteFunc { get; set; }

        Func<bool> CanExecuteFunc { get; set; }

        #region ICommand

        public bool CanExecute(object parameter) {
            return CanExecuteFunc.Invoke();
        }

        public event EventHandler CanExecuteChanged;
        private void OnCanExecuteChanged() {
            if (this.CanExecuteChanged != null) {
                CanExecuteChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The bool result is dropped, because ICommand.Execute returns nothing.
        /// </summary>
        public void Execute(object parameter) {
            Execute();
        }

        #endregion

        public bool Execute() {
            return ExecuteFunc.Invoke();
        }

        public void Update() {
            this.OnCanExecuteChanged();
        }

    }

}
