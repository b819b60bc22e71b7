/*
 * Drives a paged dialog. It holds a fixed, read-only list of page view models, tracks which page
 * is selected, and exposes six button view models. Each button's action, enabled state and visible
 * state come from the selected page. Navigation and completion go through the Execute methods,
 * which first ask the current page via its OnBack, OnNext, OnFinish, OnAccept, OnApply or OnCancel
 * result, and move or raise the matching event only when that returns true. The selected index
 * lives in a PropertyBag whose change notifications are forwarded as this object's
 * PropertyChanged, which also asks WPF to re-query command states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.Collections;

namespace Obrotro.Windows.Controls.PropertySheetViewModels
{
	public class PropertySheetViewModel : INotifyPropertyChanged
	{
		private readonly PropertyBag _propertyBag = new PropertyBag();
		/// <summary>
		/// Snapshot of the pages passed to the constructor; later changes to the source sequence
		/// are not seen here.
		/// </summary>
		private readonly IList<PropertySheetPageViewModel> _pageViewModels;
		private readonly PropertySheetButtonViewModel _backButtonViewModel;
		private readonly PropertySheetButtonViewModel _nextButtonViewModel;
		private readonly PropertySheetButtonViewModel _finishButtonViewModel;
		private readonly PropertySheetButtonViewModel _acceptButtonViewModel;
		private readonly PropertySheetButtonViewModel _applyButtonViewModel;
		private readonly PropertySheetButtonViewModel _cancelButtonViewModel;

		public PropertySheetViewModel(IEnumerable<PropertySheetPageViewModel> pageViewModels)
		{
			_pageViewModels = pageViewModels.ToList().AsReadOnly();

			// Actually, this class is not live-updated according to individual PageViewModel updates.
			// Set PropertyChanged event handler to work with visual state managers,
			_propertyBag.PropertyChanged += (_, e) => OnPropertyChanged(e.PropertyName);

			// Each button gets its action plus two delegates that look up the page at
			// SelectedPageIndex every time they run, so they follow page changes without being
			// rebuilt; they assume the index names an existing page.
			_backButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteBack(),
				_ => _pageViewModels[SelectedPageIndex].IsBackButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsBackButtonVisible);

			_nextButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteNext(),
				_ => _pageViewModels[SelectedPageIndex].IsNextButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsNextButtonVisible);

			_finishButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteFinish(),
				_ => _pageViewModels[SelectedPageIndex].IsFinishButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsFinishButtonVisible);

			_acceptButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteAccept(),
				_ => _pageViewModels[SelectedPageIndex].IsAcceptButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsAcceptButtonVisible);

			_applyButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteApply(),
				_ => _pageViewModels[SelectedPageIndex].IsApplyButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsApplyButtonVisible);

			_cancelButtonViewModel = new PropertySheetButtonViewModel(
				_ => ExecuteCancel(),
				_ => _pageViewModels[SelectedPageIndex].IsCancelButtonEnabled,
				() => _pageViewModels[SelectedPageIndex].IsCancelButtonVisible);
		}

		public IList<PropertySheetPageViewModel> PageViewModels
		{
			get { return _pageViewModels; }
		}

		public PropertySheetButtonViewModel BackButtonViewModel
		{
			get { return _backButtonViewModel; }
		}

		public PropertySheetButtonViewModel NextButtonViewModel
		{
			get { return _nextButtonViewModel; }
		}

		public PropertySheetButtonViewModel FinishButtonViewModel
		{
			get { return _finishButtonViewModel; }
		}

		public PropertySheetButtonViewModel AcceptButtonViewModel
		{
			get { return _acceptButtonViewModel; }
		}

		public PropertySheetButtonViewModel ApplyButtonViewModel
		{
			get { return _applyButtonViewModel; }
		}

		public PropertySheetButtonViewModel CancelButtonViewModel
		{
			get { return _cancelButtonViewModel; }
		}

		public int SelectedPageIndex
		{
			get { return _propertyBag.Get<int>("SelectedPageIndex"); }

			// Keeps each page's IsSelected in step with the index by clearing it on the old page
			// and setting it on the new one, e.g. moving from 2 to 4 unmarks page 2 and marks page
			// 4; out-of-range values are stored but mark no page.
			set
			{
				var currentIndex = SelectedPageIndex;
				var count = _pageViewModels.Count;
				if (0 <= currentIndex && currentIndex < count)
				{
					_pageViewModels[currentIndex].IsSelected = false;
				}

				_propertyBag.Set("SelectedPageIndex", value);

				if (0 <= value && value < count)
				{
					_pageViewModels[value].IsSelected = true;
				}
			}
		}

		public void ExecuteBack()
		{
			var currentIndex = SelectedPageIndex;
			// The current page can veto leaving; if it allows, the loop walks down to the nearest
			// selectable page, e.g. from 3 with page 2 unselectable it lands on 1, and if none
			// exists the index stays put.
			if (_pageViewModels[currentIndex].OnBack())
			{
				while (0 < currentIndex)
				{
					currentIndex--;
					if (_pageViewModels[currentIndex].IsSelectable)
					{
						SelectedPageIndex = currentIndex;
						break;
					}
				}
			}
		}

		public void ExecuteNext()
		{
			var currentIndex = SelectedPageIndex;
			// Mirror of ExecuteBack going forward; on the last page nothing moves, since the loop
			// needs currentIndex below count - 1.
			if (_pageViewModels[currentIndex].OnNext())
			{
				var count = _pageViewModels.Count;
				while (currentIndex < count - 1)
				{
					currentIndex++;
					if (_pageViewModels[currentIndex].IsSelectable)
					{
						SelectedPageIndex = currentIndex;
						break;
					}
				}
			}
		}

		public void ExecuteFinish()
		{
			// The page's OnFinish result decides whether Finish is raised; Accept, Apply and
			// Cancel below follow the same pattern.
			if (_pageViewModels[SelectedPageIndex].OnFinish())
			{
				OnFinished();
			}
		}

		public void ExecuteAccept()
		{
			if (_pageViewModels[SelectedPageIndex].OnAccept())
			{
				OnAccepted();
			}
		}

		public void ExecuteApply()
		{
			if (_pageViewModels[SelectedPageIndex].OnApply())
			{
				OnApplied();
			}
		}

		public void ExecuteCancel()
		{
			if (_pageViewModels[SelectedPageIndex].OnCancel())
			{
				OnCanceled();
			}
		}

		private void OnFinished()
		{
			if (Finish != null)
			{
				Finish(this, EventArgs.Empty);
			}
		}

		private void OnAccepted()
		{
			if (Accept != null)
			{
				Accept(this, EventArgs.Empty);
			}
		}

		private void OnApplied()
		{
			if (Apply != null)
			{
				Apply(this, EventArgs.Empty);
			}
		}

		private void OnCanceled()
		{
			if (Cancel != null)
			{
				Cancel(this, EventArgs.Empty);
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}

			// Runs on every property change so WPF asks commands bound through CommandManager to
			// re-evaluate whether they can execute, which matters after the selected page
			// switches.
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		public event EventHandler Finish;
		public event EventHandler Accept;
		public event EventHandler Apply;
		public event EventHandler Cancel;
	}
}
