/*
 * Attached property that links a MultiSelector or ListBox to an IList of selected items. Setting
 * it checks the control type and hooks SelectionChanged, deferring that to the Initialized event
 * when the control is not yet initialized. It then copies the list's items into the control's
 * selection once. From then on, items the user selects or deselects are added to or removed from
 * the list; later edits to the list itself are not read back. A private read-only IsResynching
 * flag on the control stops the handler from writing back while that initial copy changes the
 * selection.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obrotro.Properties;

namespace Obrotro.Windows.Controls
{
	/// <summary>
	/// Provides an extension to bind selected items into a control.
	/// Supported controls in this stage: Selector (ListBox, MultiSelector).
	/// </summary>
	public static class SelectedItemsExtension
	{
		/// <summary>
		/// Set to true only for the duration of ResynchList; registered read-only so only this
		/// class, holding the key, can change it.
		/// </summary>
		private static readonly DependencyPropertyKey IsResynchingPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly(
			"IsResynching", typeof(bool), typeof(SelectedItemsExtension), new PropertyMetadata(false));

		/// <summary>
		/// Identifies the SelectedItemsSourceProperty attached property.
		/// </summary>
		public static readonly DependencyProperty SelectedItemsSourceProperty =
			DependencyProperty.RegisterAttached(
			"SelectedItemsSource", typeof(IList), typeof(SelectedItemsExtension), new PropertyMetadata(null, SelectedItemsSourceChanged));

		/// <summary>
		/// Get value of the SelectedItemsSourceProperty attached property.
		/// </summary>
		/// <param name="element">Owner element</param>
		/// <returns>Value of the SelectedItemsSourceProperty attached property</returns>
		public static IList GetSelectedItemsSource(DependencyObject element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			return (IList)element.GetValue(SelectedItemsSourceProperty);
		}

		/// <summary>
		/// Set value of the SelectedItemsSourceProperty attached property.
		/// </summary>
		/// <param name="element">Owner element</param>
		/// <param name="value">Value of the SelectedItemsSourceProperty attached property</param>
		public static void SetSelectedItemsSource(DependencyObject element, IList value)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			element.SetValue(SelectedItemsSourceProperty, value);
		}

		/// <summary>
		/// Callback method called when SelectedItemsSourceProperty property changed.
		/// </summary>
		/// <param name="d">DependencyObject whose property is changed</param>
		/// <param name="e">The SelectedItemsSourceProperty property</param>
		private static void SelectedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Any other type throws here; both accepted types derive from Selector, so the cast
			// below succeeds for them.
			CheckType(d);

			var selector = d as Selector;
			if (selector == null)
				return;

			// 이벤트 핸들러를 한번도 등록한 적이 없는 상황에서 호출해도 아무런 영향이 없다.
			selector.SelectionChanged -= OnSelectionChanged;

			// Removing before adding keeps repeated source changes on an initialized control from
			// stacking handlers, and setting the source to null leaves the control unhooked.
			if (e.NewValue != null)
			{
				ListenForChanges(selector);
			}
		}

		/// <summary>
		/// Register an event handler for the selection change event of a selector.
		/// </summary>
		/// <param name="selector">Selector to be registered for selection change event.</param>
		private static void ListenForChanges(Selector selector)
		{
			if (!selector.IsInitialized)
			{
				// selector가 AG에서 호출된 경우에 Initialized 이벤트가 완료되지 않은 상태에서 SelectionChanged 핸들러가 갑자기 먼저 실행되는 문제가 발생되어,
				// 모든 초기화가 끝나기 이전에 핸들러가 잘못(?) 동작하므로 별도의 초기화 핸들러에서 핸들링하도록 한다.
				selector.Initialized += SelectorInitialized;
			}
			else
			{
				// The handler is attached before ResynchList so later user changes are caught; the
				// selection changes ResynchList makes itself are skipped by the IsResynching flag.
				selector.SelectionChanged += OnSelectionChanged;
				ResynchList(selector);
			}
		}

		/// <summary>
		/// Initialized event handler for selector.
		/// Normally, related event handler is called right after an initialized event signaled on this method.
		/// </summary>
		/// <param name="sender">Selector sends the event</param>
		/// <param name="e">Additional event arguments</param>
		private static void SelectorInitialized(object sender, EventArgs e)
		{
			var selector = (Selector)sender;
			// Unsubscribing makes this a one-shot handler; by the time Initialized fires WPF has
			// set IsInitialized, so the call below takes the subscribing branch.
			selector.Initialized -= SelectorInitialized;

			ListenForChanges(selector);
		}

		/// <summary>
		/// Update existing bound selected items source with newly selected/deselected items from this event handler.
		/// This event handler is called only when SelectedItemsSourceProperty attached property is set,
		/// so regular SelectionChanged event is not raised.
		/// </summary>
		/// <param name="sender">Selector which raises the SelectionChanged event</param>
		/// <param name="e">Selection change event's event arguments</param>
		private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// This method is called only when the SelectedItemsSourceProperty is set, and the sender is Selector or inherited from Selector.
			// So cast is always valid. For the safety, use 'as' instead of explict cast.
			var selector = sender as Selector;
			if (selector != null)
			{
				// If this method is called by ResynchList method, there has no need to update SelectedItemsSource because
				// source items are already on the sync.
				var resynchFlag = (bool)selector.GetValue(IsResynchingPropertyKey.DependencyProperty);
				if (resynchFlag)
					return;

				// SelectedItemsSourceProperty's type is IList, so type-cast is not needed;
				var sourceItemsList = GetSelectedItemsSource(selector);
				// Removals are applied before additions, and an added item already in the list is
				// not added again, so the list holds each selected item once, e.g. a change from
				// [A,B] to [B,C] removes A and then adds only C.
				if (sourceItemsList != null)
				{
					// Update the SelectedItemsSource to sync with currently selected items
					foreach (var item in e.RemovedItems)
					{
						sourceItemsList.Remove(item);
					}

					foreach (var item in e.AddedItems)
					{
						if (!sourceItemsList.Contains(item))
							sourceItemsList.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Update selected items on the target selector according to source selected items.
		/// </summary>
		/// <param name="selector">Selector to be updated. This method does nothing if the selector is null.</param>
		private static void ResynchList(Selector selector)
		{
			if (selector != null)
			{
				// Raised while the selection is rebuilt so OnSelectionChanged ignores the events
				// this method causes; cleared again at the end.
				selector.SetValue(IsResynchingPropertyKey, true);

				var sourceItemsList = GetSelectedItemsSource(selector);
				// First clear current selected items, because the number of target selected item does not match the source list.
				ClearSelectedItemsTarget(selector);

				// SelectedItemsSourceProperty target a list of instance of IList, not only collection.
				if (sourceItemsList != null)
				{
					// Single selection (for selector native; ListBox.SelectedItem)
					if (sourceItemsList.Count == 1)
					{
						// A one-item list goes through SelectedItem, which every Selector
						// supports, while two or more items are added to SelectedItems, e.g. [A]
						// sets SelectedItem to A and [A,B,C] adds three entries after the clear
						// above; an empty list leaves nothing selected.
						selector.SelectedItem = sourceItemsList[0];
					}
					else if (sourceItemsList.Count > 0)
					{
						// SelectedItems property of both MultiSelector and ListBox are list of items.
						// Furthermore, both selectors are already checked in CheckType method.
						var currentSelectedItemTargetList = GetSelectedItemsTarget(selector);
						foreach (var item in sourceItemsList)
						{
							currentSelectedItemTargetList.Add(item);
						}
					}
				}

				selector.SetValue(IsResynchingPropertyKey, false);
			}
		}

		/// <summary>
		/// Check whether the element is one of the supported types.
		/// </summary>
		/// <param name="element">Element to check its type</param>
		/// <exception cref="InvalidOperationException">Element cannot be converted to valid type.</exception>
		private static void CheckType(DependencyObject element)
		{
			// ListBox and MultiSelector are the only types whose SelectedItems list the helpers
			// below know how to read.
			if (!(element is MultiSelector || element is ListBox))
			{
				throw new InvalidOperationException(Resources.SelectedItemsExtensionInvalidTypeException);
			}
		}

		/// <summary>
		/// Clear selected items on the target selector.
		/// </summary>
		/// <param name="selector">Selector to clear</param>
		private static void ClearSelectedItemsTarget(Selector selector)
		{
			var multiSelector = selector as MultiSelector;
			if (multiSelector != null)
			{
				multiSelector.SelectedItems.Clear();
				return;
			}

			var listBox = selector as ListBox;
			if (listBox != null)
			{
				// A ListBox with one selected item is cleared by setting SelectedItem to null, one
				// with several by clearing SelectedItems, and one with none is left unchanged.
				var count = listBox.SelectedItems.Count;
				if (count > 1)
				{
					listBox.SelectedItems.Clear();
				}
				else if (count == 1)
				{
					listBox.SelectedItem = null;
				}
			}
		}

		/// <summary>
		/// Get target selected items of the selector.
		/// </summary>
		/// <param name="selector">Specified selector</param>
		/// <returns>The current instance of SelectedItems</returns>
		private static IList GetSelectedItemsTarget(Selector selector)
		{
			var multiSelector = selector as MultiSelector;
			if (multiSelector != null)
			{
				return multiSelector.SelectedItems;
			}

			var listBox = selector as ListBox;
			if (listBox != null)
			{
				return listBox.SelectedItems;
			}

			// Other Selector types get null; callers reach this only after CheckType has admitted
			// one of the two types above.
			return null;
		}
	}
}
