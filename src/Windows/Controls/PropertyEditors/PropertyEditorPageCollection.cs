/*
 * Page list that runs a callback before each clear, insert, remove or replace reaches the
 * underlying list, so each callback still sees the list in its previous state. CheckReentrancy
 * runs first, so a change made from inside a CollectionChanged handler while there are several
 * subscribers throws before any callback runs. If a callback throws, the base change is skipped
 * and the list is left as it was. All four callbacks must be non-null. Moving items throws
 * NotSupportedException.
 */
using System;
using System.Collections.ObjectModel;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    internal sealed class PropertyEditorPageCollection : ObservableCollection<PropertyEditorPage>
    {
        private readonly Action ClearItemsAction;

        private readonly Action<int, PropertyEditorPage> InsertItemAction;

        private readonly Action<int> RemoveItemAction;

        private readonly Action<int, PropertyEditorPage> SetItemAction;

        public PropertyEditorPageCollection(
            Action clearItemsAction,
            Action<int, PropertyEditorPage> insertItemAction,
            Action<int> removeItemAction,
            Action<int, PropertyEditorPage> setItemAction)
        {
            ClearItemsAction = clearItemsAction;
            InsertItemAction = insertItemAction;
            RemoveItemAction = removeItemAction;
            SetItemAction = setItemAction;
        }

        protected override void ClearItems()
        {
            CheckReentrancy();
            ClearItemsAction();
            base.ClearItems();
        }

        protected override void InsertItem(int index, PropertyEditorPage item)
        {
            CheckReentrancy();
            // The callback receives the index and page before insertion, so when appending, index
            // equals Count.
            InsertItemAction(index, item);
            base.InsertItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            throw new NotSupportedException();
        }

        protected override void RemoveItem(int index)
        {
            CheckReentrancy();
            RemoveItemAction(index);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, PropertyEditorPage item)
        {
            CheckReentrancy();
            SetItemAction(index, item);
            base.SetItem(index, item);
        }
    }
}
