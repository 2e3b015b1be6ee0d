/*
 * Keeps a list of cues for a compact display and follows cue changes reported by an
 * IMainCueControl. After each rebuild, slot 0 holds the current cue. Slot 1 holds the selected cue
 * when it differs from the current one, and otherwise the next cue, or it is removed when there is
 * no next cue. Each change event resets the status of the outgoing cue, stores the new one and
 * rebuilds the list through UpdateUI. Fade progress, transition progress and the pending-changes
 * flag are copied onto the current cue whenever one is set.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.ObjectModel;

namespace PRIRORA.ViewModel.CueAutomation
{
	public class SmallCueControlViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
	{
		private readonly IMainCueControl _mainCueControl;
		private CueViewModel _currentCue;
		private CueViewModel _nextCue;
		private CueViewModel _selectedCue;
		private readonly ObservableCollection<CueViewModel> _mainCues;
		private readonly CrossfadeTransitionProgressAssignerControlViewModel _fadeProgressViewModel;

		public ObservableCollection<CueViewModel> MainCues => _mainCues;

		public SmallCueControlViewModel(IMainCueControl mainCueControl)
		{
			_mainCues = new ObservableCollection<CueViewModel>();

			_mainCueControl = mainCueControl;

			// The progress child reports fade and transition values, and the handlers below copy
			// them onto the current cue.
			AddChildren(_fadeProgressViewModel = new CrossfadeTransitionProgressAssignerControlViewModel());
			// Both cue fields are still null here, so MainCues starts with two null entries that
			// UpdateMainCues overwrites on the first rebuild.
			_mainCues.Add(_currentCue);
			_mainCues.Add(_selectedCue);

			_mainCueControl.CurrentCueChanged += MainCueControl_CurrentCueChanged;
			_mainCueControl.NextCueChanged += MainCueControl_NextCueChanged;
			_mainCueControl.SelectedCueChanged += MainCueControl_SelectedCueChanged;
			_mainCueControl.CurrentHasChangesChanged += MainCueControl_CurrentHasChangesChanged;
			_fadeProgressViewModel.FadeProgressValueChanged += FadeProgressViewModel_FadeProgressValueChanged;
			_fadeProgressViewModel.TransitionProgressValueChanged += FadeProgressViewModel_TransitionProgressValueChanged;
		}

		private void MainCueControl_CurrentCueChanged(object sender, EventArgs e)
		{
			SetCurrentCue(_mainCueControl.CurrentCue);
		}

		private void MainCueControl_NextCueChanged(object sender, EventArgs e)
		{
			SetNextCue(_mainCueControl.NextCue);
		}

		private void MainCueControl_SelectedCueChanged(object sender, EventArgs e)
		{
			SetSelectedCue(_mainCueControl.SelectedCue);
		}

		private void MainCueControl_CurrentHasChangesChanged(object sender, EventArgs e)
		{
			// Skipped while there is no current cue.
			if (_currentCue != null)
			{
				_currentCue.HasPendingChanges = _mainCueControl.CurrentHasChanges;
			}
		}

		private void FadeProgressViewModel_FadeProgressValueChanged(object sender, EventArgs e)
		{
			if (_currentCue != null)
			{
				_currentCue.FadeProgressValue = _fadeProgressViewModel.FadeProgressValue;
			}
		}

		private void FadeProgressViewModel_TransitionProgressValueChanged(object sender, EventArgs e)
		{
			if (_currentCue != null)
			{
				_currentCue.TransitionProgressValue = _fadeProgressViewModel.TransitionProgressValue;
			}
		}

		/// <summary>
		/// Only the outgoing cue is reset to Other, and the incoming cue's Status is not set here.
		/// </summary>
		private void SetCurrentCue(CueViewModel value)
		{
			// Change status of previous current cue (if any)
			if (_currentCue != null)
			{
				_currentCue.Status = CueViewModel.CueStatus.Other;
			}

			_currentCue = value;

			RebuildCues();
		}

		private void SetNextCue(CueViewModel value)
		{
			// Change status of previous next cue (if any)
			if (_nextCue != null)
			{
				_nextCue.Status = CueViewModel.CueStatus.Other;
			}

			_nextCue = value;

			RebuildCues();
		}

		/// <summary>
		/// Besides resetting Status, this moves the IsSelected flag from the old selected cue to
		/// the new one.
		/// </summary>
		private void SetSelectedCue(CueViewModel value)
		{
			// Change status of previous selected cue (if any)
			if (_selectedCue != null)
			{
				_selectedCue.Status = CueViewModel.CueStatus.Other;
				_selectedCue.IsSelected = false;
			}

			_selectedCue = value;

			if (_selectedCue != null)
			{
				_selectedCue.IsSelected = true;
			}

			RebuildCues();
		}

		private void RebuildCues()
		{
			UpdateUI(UpdateMainCues);
		}

		/// <summary>
		/// Builds the CueProgress control named in the automation control group into the given
		/// scope.
		/// </summary>
		public void LoadInScope(AssignerScope assignerScope)
		{
			_fadeProgressViewModel.BuildAssignerControl(assignerScope, "CueProgress");
		}

		/// <summary>
		/// Example: with current A, selected A and next B, the result is [A, B]. If next then
		/// becomes null, slot 1 is removed and the result is [A]. If C is selected later, slot 1 is
		/// first re-added as null and then set to C, giving [A, C].
		/// </summary>
		private void UpdateMainCues()
		{
			_mainCues[0] = _currentCue;
			// Re-adds slot 1 after an earlier rebuild removed it, so the indexed writes below stay
			// in range.
			if (_mainCues.Count == 1)
				_mainCues.Add(null);
			if (_selectedCue == _currentCue)
			{
				if (_nextCue != null)
				{
					_mainCues[1] = _nextCue;
				}
				else
				{
					_mainCues.RemoveAt(1);
				}
			}
			else
			{
				_mainCues[1] = _selectedCue;
			}
		}
	}
}
