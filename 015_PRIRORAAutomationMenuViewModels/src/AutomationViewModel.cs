/*
 * Builds the root view model of an automation screen. It creates child view models for a cue
 * navigator, a set of LED switch controls, a cue details view and three selectable panels, and
 * wires their events together. Navigator changes come in through OnNavigatorPropertyChanged, which
 * refreshes the cue list, the selection, the preview flag and the progress values. Commands such
 * as select, fire, copy, move, delete and rename go out through the navigator. The class passes
 * itself as reporter to the cue list and panels, which read its selection, bypass, modifier and
 * filter properties. Load must run after construction to bind the controls under assigner scopes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.UtilsLib;

namespace PRIRORA.AutomationMenu.ViewModels
{
	public class AutomationViewModel : ContainerViewModel, IUpdatesCueListSelected, IReportsCueListSelected,
		IReportsCueListBypasses, IReportsAutomationModifiers, IReportsAutomationFilters
	{
		/// <summary>
		/// Listed in the same order that ToggleUpdateMode cycles through: Relative, Sub, Absolute.
		/// </summary>
		public static readonly IEnumerable<FilterUpdateMode> FilterUpdateModeValues = new List<FilterUpdateMode>
		{
			FilterUpdateMode.Relative,
			FilterUpdateMode.Sub,
			FilterUpdateMode.Absolute
		};

		public CueListViewModel CueList => _cueList;
		public StoreRecallFilterViewModel StoreRecallFilter => _storeRecallFilterViewModel;
		public FadeTimersViewModel FadeTimers => _fadeTimersViewModel;
		public CueDetailsViewModel CueDetails => _cueDetailsViewModel;
		private CueNavigatorDisplayViewModel NavigatorViewModel => _navigatorDisplayViewModel;
		public LedSwitchAssignerControlViewModel New => _newSelector;
		public LedSwitchAssignerControlViewModel Store => _storeSelector;
		public LedSwitchAssignerControlViewModel Up => _upSelector;
		public LedSwitchAssignerControlViewModel Down => _downSelector;
		public LedSwitchAssignerControlViewModel Fire => _fireSelector;
		public LabelDisplayViewModel ModeName => _modeName;
		public LedSwitchAssignerControlViewModel GlobalMode => _globalModeSelector;
		public LedSwitchAssignerControlViewModel SceneMode => _sceneModeSelector;
		public LedSwitchAssignerControlViewModel DisableTileNavigation => _disableTileSelector;
		public LedSwitchAssignerControlViewModel DisableGuiNavigation => _disableGuiSelector;
		public LedSwitchAssignerControlViewModel ShowDetails => _showDetailsSelector;

		public UIFramework.ViewModel MainContentViewModel
		{
			get => _mainContentViewModel;
			set
			{
				// A reference-equal value returns early, so no change notifications are raised for
				// reselecting the same panel.
				if (value == _mainContentViewModel)
					return;
				_mainContentViewModel = value;
				OnPropertyChanged("MainContentViewModel");
				// StoreRecallFilterSelected and FadeTimersFilterSelected are derived from this
				// property, so they are raised here as well.
				OnPropertyChanged("StoreRecallFilterSelected");
				OnPropertyChanged("FadeTimersFilterSelected");
			}
		}

		public UIFramework.ViewModel DetailsContentViewModel
		{
			get => _detailsContentViewModel;
			set
			{
				if (value == _detailsContentViewModel)
					return;
				_detailsContentViewModel = value;
				OnPropertyChanged("DetailsContentViewModel");
			}
		}

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged, unlike EditMode
		/// and PreviewModeEnabled.
		/// </summary>
		public bool ShowDetailsPanel { get => _showDetailsPanel; set { _showDetailsPanel = value;
			OnPropertyChanged("ShowDetailsPanel");
		} }

		public bool FocusDetailsPanel { get => _focusDetailsPanel; set
			{
				_focusDetailsPanel = value;
				OnPropertyChanged("FocusDetailsPanel");
			}
		}

		public CueListEditMode EditMode
		{
			get => _cueListEditMode;
			private set
			{
				// Guarded so that resetting to None after a copy or move does not notify when the
				// mode is already None.
				if (_cueListEditMode == value) return;
				_cueListEditMode = value;
				OnPropertyChanged(nameof(EditMode));
			}
		}


		public bool PreviewModeEnabled
		{
			get => _previewModeEnabled;
			private set
			{
				if (_previewModeEnabled == value) return;
				_previewModeEnabled = value;
				OnPropertyChanged(nameof(PreviewModeEnabled));
			}
		}

		private readonly CueListViewModel _cueList;
		private readonly StoreRecallFilterViewModel _storeRecallFilterViewModel;
		private readonly FadeTimersViewModel _fadeTimersViewModel;
		private readonly CueDetailsViewModel _cueDetailsViewModel;
		private readonly CueNavigatorDisplayViewModel _navigatorDisplayViewModel;
		private readonly LedSwitchAssignerControlViewModel _newSelector;
		private readonly LedSwitchAssignerControlViewModel _storeSelector;
		private readonly LedSwitchAssignerControlViewModel _upSelector;
		private readonly LedSwitchAssignerControlViewModel _downSelector;
		private readonly LedSwitchAssignerControlViewModel _fireSelector;
		private readonly LabelDisplayViewModel _modeName;
		private readonly LedSwitchAssignerControlViewModel _globalModeSelector;
		private readonly LedSwitchAssignerControlViewModel _sceneModeSelector;
		private readonly LedSwitchAssignerControlViewModel _disableTileSelector;
		private readonly LedSwitchAssignerControlViewModel _disableGuiSelector;
		private readonly LedSwitchAssignerControlViewModel _showDetailsSelector;
		private bool _showDetailsPanel;
		private bool _focusDetailsPanel;
		private UIFramework.ViewModel _mainContentViewModel;
		private UIFramework.ViewModel _detailsContentViewModel;

		/// <summary>
		/// Creates and registers all children. It hooks panel selection and LED events, then syncs
		/// the details panel flag from the ShowDetails LED.
		/// </summary>
		public AutomationViewModel()
		{
			// Assigning the field directly raises no PropertyChanged during construction; the LED
			// state then overwrites this value further down.
			_showDetailsPanel = true;

			// The navigator is created first so it can be passed into CueDetailsViewModel in three
			// parameter positions. The global and scene filter singletons are registered as
			// children here as well.
			AddChildren(
				_navigatorDisplayViewModel = new CueNavigatorDisplayViewModel(),
				_newSelector = new LedSwitchAssignerControlViewModel(),
				_storeSelector = new LedSwitchAssignerControlViewModel(),
				_upSelector = new LedSwitchAssignerControlViewModel(),
				_downSelector = new LedSwitchAssignerControlViewModel(),
				_fireSelector = new LedSwitchAssignerControlViewModel(),
				_modeName = new LabelDisplayViewModel(),
				_globalModeSelector = new LedSwitchAssignerControlViewModel(),
				_sceneModeSelector = new LedSwitchAssignerControlViewModel(),
				_showDetailsSelector = new LedSwitchAssignerControlViewModel(),
				_cueDetailsViewModel = new CueDetailsViewModel(this, NavigatorViewModel, NavigatorViewModel, NavigatorViewModel),
				_disableTileSelector = new LedSwitchAssignerControlViewModel(),
				_disableGuiSelector = new LedSwitchAssignerControlViewModel(),
				AutomationGlobalFilterViewModel.Instance,
				AutomationSceneFilterViewModel.Instance
			);

			// The panels are collected into an array so that each one can have DidBecomeSelected
			// hooked after being added. The cue list also receives this instance in three further
			// reporter positions.
			var panels = new SelectablePanelViewModel[]
			{
				_cueList = new CueListViewModel(this, NavigatorViewModel, NavigatorViewModel, NavigatorViewModel, this, this, this),
				_storeRecallFilterViewModel = new StoreRecallFilterViewModel {SelectedCueReporter = this, AutomationModifierReporter = this},
				_fadeTimersViewModel = new FadeTimersViewModel {SelectedCueReporter = this, AutomationModifierReporter = this},
			};

			AddChildren(panels.AsEnumerable());
			foreach (var panel in panels)
				panel.DidBecomeSelected += OnPanelSelected;

			// Takes the LED's current state once before subscribing, so the panel flag matches the
			// switch from the start.
			ShowDetailsPanel = ShowDetails.BoolLedState;
			GlobalMode.BoolLedStateChanged += OnModeSelectionChanged;
			SceneMode.BoolLedStateChanged += OnModeSelectionChanged;
			ShowDetails.BoolLedStateChanged += OnShowDetailsChanged;
			NavigatorViewModel.PropertyChanged += OnNavigatorPropertyChanged;
		}

		private void OnShowDetailsChanged(object sender, EventArgs e)
		{
			ShowDetailsPanel = ShowDetails.BoolLedState;
		}

		/// <summary>
		/// GlobalMode wins when both LEDs are on. When neither is on, both panels keep their
		/// current mode.
		/// </summary>
		private void OnModeSelectionChanged(object sender, EventArgs e)
		{
			if (GlobalMode.BoolLedState)
			{
				StoreRecallFilter.SetGlobalMode();
				FadeTimers.SetGlobalMode();
			}
			else if (SceneMode.BoolLedState)
			{
				StoreRecallFilter.SetSceneMode();
				FadeTimers.SetSceneMode();
			}
		}

		/// <summary>
		/// Only a CueListParams change rebuilds the list, selection and preview flag. The
		/// action-index clamping and the progress refresh below run on every navigator property
		/// change.
		/// </summary>
		private void OnNavigatorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName.Equals("CueListParams"))
			{
				var cueListParams = NavigatorViewModel.CueListParams;
				CueList.UpdateCueListFromEventArgs(cueListParams);
				// The selected id is echoed back to the navigator before the matching cue is
				// looked up in the same params list.
				NavigatorViewModel.SetCueSelected(cueListParams.SelectedCueId);
				// The SelectedCue setter has no equality check, so SelectedCueChanged fires on
				// every params update even if the selection is unchanged.
				SelectedCue = cueListParams.CueList.Find(cue => cue.UniqueId == cueListParams.SelectedCueId);
				PreviewModeEnabled = cueListParams.PreviewModeActive;
			}

			// Any index at or below zero is raised to 1; for example, 0 or -1 becomes 1.
			if (AutomationInputActionsListViewModel.Instance.SelectedActionIndex <= 0)
				AutomationInputActionsListViewModel.Instance.SelectedActionIndex = 1;

			if (AutomationOutputActionsListViewModel.Instance.SelectedActionIndex <= 0)
				AutomationOutputActionsListViewModel.Instance.SelectedActionIndex = 1;

			CueList.UpdateCueListProgressValues(NavigatorViewModel.CurrentProgressCueId,
				NavigatorViewModel.CurrentCueCrossfadeProgress, NavigatorViewModel.CurrentCueTransitionProgress);
		}

		/// <summary>
		/// The sender is the panel that raised DidBecomeSelected. The details area shows CueDetails
		/// for the cue list and the panel itself for the other two panels.
		/// </summary>
		private void OnPanelSelected(object sender, EventArgs e)
		{
			MainContentViewModel = (SelectablePanelViewModel) sender;
			DetailsContentViewModel = MainContentViewModel == CueList ? CueDetails : MainContentViewModel;
		}

		/// <summary>
		/// Base loading runs first, then all scoped children load under one assigner scope. Panel
		/// selection components and root buttons are built under the "AutomationRootButtons."
		/// extension, and navigator controls under "Navigator.", each keyed by the name in its
		/// dictionary.
		/// </summary>
		public override void Load()
		{
			base.Load();
			using (var scope = new AssignerScope {Regularity = AssignerRegularity.PerProTools, Regular = 1, Index = 0})
			{
				LoadAllScopedChildren(scope);
				using (var extendScope = scope.Extend("AutomationRootButtons."))
				{
					foreach (var panel in Children.OfType<SelectablePanelViewModel>())
						panel.LoadSelectionComponents(extendScope);

					extendScope.BuildAssignerControls(
						new Dictionary<IBuildsAssignerControl, string>
						{
							{_globalModeSelector, "GlobalModeSelected"},
							{_sceneModeSelector, "SceneModeSelected"},
							{_showDetailsSelector, "ShowSceneDetails"}
						});
				}

				scope.Extend("Navigator.").BuildAssignerControls(
					new Dictionary<IBuildsAssignerControl, string>
					{
						{_navigatorDisplayViewModel, "CueListDisplay"},
						{_newSelector, "New"},
						{_storeSelector, "Store"},
						{_upSelector, "Up"},
						{_downSelector, "Down"},
						{_fireSelector, "Fire"},
						{_modeName, "ModeName"},
						{_disableTileSelector, "DisableTileNavigation"},
						{_disableGuiSelector, "DisableGuiNavigation"}
					}
				);
			}
		}

		/// <summary>
		/// Collects every cue marked as editing, locked or not; copy and move use this list.
		/// </summary>
		private List<int> GetEditingCueIds()
		{
			return new List<int>(from viewModel in CueList.CueList
			                     where viewModel.IsEditing
			                     select viewModel.UniqueId);
		}

		/// <summary>
		/// Same as GetEditingCueIds but skips locked cues; only DeleteEditingItems uses this list.
		/// </summary>
		private List<int> GetUnlockedEditingCueIds()
		{
			return new List<int>(from viewModel in CueList.CueList
			                     where viewModel.IsLocked == false && viewModel.IsEditing
			                     select viewModel.UniqueId);
		}

		/// <summary>
		/// Only leaving edit mode clears the edit cells in the store/recall filter and the cue
		/// list; entering it leaves them untouched.
		/// </summary>
		public void ToggleEditModeEnabled()
		{
			EditModeEnabled = !EditModeEnabled;

			if (!EditModeEnabled)
			{
				StoreRecallFilter.ResetAllEditCells();
				CueList.ResetEditCell();
			}
		}
		
		/// <summary>
		/// Choosing the active mode again turns it off. For example, Copy then Copy gives None, and
		/// Copy then Move gives Move.
		/// </summary>
		private void SwitchEditMode(CueListEditMode mode)
		{
			if (EditMode == mode)
				EditMode = CueListEditMode.None;
			else
				EditMode = mode;
		}

		public void ToggleCopyEditMode()
		{
			SwitchEditMode(CueListEditMode.Copy);
		}

		public void ToggleMoveEditMode()
		{
			SwitchEditMode(CueListEditMode.Move);
		}

		/// <summary>
		/// Locked cues are left out, even if they are marked as editing.
		/// </summary>
		public void DeleteEditingItems()
		{
			NavigatorViewModel.DeleteCue(GetUnlockedEditingCueIds());
		}

		public void SetCueName(string newCueName)
		{
			NavigatorViewModel.SetCueNewName(newCueName);
		}

		public void SetCueNumber(string newCueNumber)
		{
			NavigatorViewModel.SetCueNewNumber(newCueNumber);
		}

		/// <summary>
		/// The FadeTimers Selected LED picks the target. When it is on, the fade timers' active
		/// filter changes; otherwise the store/recall filter does.
		/// </summary>
		public void SetFilterUpdateMode(FilterUpdateMode mode)
		{
			if (FadeTimers.Selected.BoolLedState)
				FadeTimers.ActiveFilter.FilterUpdateMode = mode;
			else
				StoreRecallFilter.FilterViewModel.FilterUpdateMode = mode;
		}

		/// <summary>
		/// Cycles Relative → Sub → Absolute → Relative on whichever filter SetFilterUpdateMode
		/// would target; any other value goes to Relative.
		/// </summary>
		public void ToggleUpdateMode()
		{
			if (FadeTimers.Selected.BoolLedState)
			{
				if (FadeTimers.ActiveFilter.FilterUpdateMode == FilterUpdateMode.Relative)
					FadeTimers.ActiveFilter.FilterUpdateMode = FilterUpdateMode.Sub;
				else if (FadeTimers.ActiveFilter.FilterUpdateMode == FilterUpdateMode.Sub)
					FadeTimers.ActiveFilter.FilterUpdateMode = FilterUpdateMode.Absolute;
				else
					FadeTimers.ActiveFilter.FilterUpdateMode = FilterUpdateMode.Relative;
			}
			else
			{
				if (StoreRecallFilter.FilterViewModel.FilterUpdateMode == FilterUpdateMode.Relative)
					StoreRecallFilter.FilterViewModel.FilterUpdateMode = FilterUpdateMode.Sub;
				else if (StoreRecallFilter.FilterViewModel.FilterUpdateMode == FilterUpdateMode.Sub)
					StoreRecallFilter.FilterViewModel.FilterUpdateMode = FilterUpdateMode.Absolute;
				else
					StoreRecallFilter.FilterViewModel.FilterUpdateMode = FilterUpdateMode.Relative;
			}

		}

		/// <summary>
		/// The selection always goes to the navigator first. If edit mode is enabled with Copy or
		/// Move pending, the editing cue ids are then sent as a copy or move. The mode resets to
		/// None, so each selection consumes one pending operation.
		/// </summary>
		public void SetCueSelected(int cueId)
		{
			NavigatorViewModel.SetCueSelected(cueId);

			if (EditModeEnabled && EditMode != CueListEditMode.None)
			{
				switch (EditMode)
				{
					case CueListEditMode.Copy:
						NavigatorViewModel.CopyCue(GetEditingCueIds());
						break;
					case CueListEditMode.Move:
						NavigatorViewModel.MoveCue(GetEditingCueIds());
						break;
				}

				EditMode = CueListEditMode.None;
			}
		}

		public void FireCue(int cueId)
		{
			NavigatorViewModel.FireCue(cueId);
		}

		public void SetSelectedCueIsLocked(bool isLocked)
		{
			SelectedCueIsLocked = isLocked;
		}

		#region IReportsCueListSelected
		
		public event EventHandler SelectedCueChanged;

		/// <summary>
		/// Raised from the SelectedCue setter before its PropertyChanged notification.
		/// </summary>
		protected virtual void OnSelectedCueChanged()
		{
			SelectedCueChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The private setter is called only from OnNavigatorPropertyChanged.
		/// </summary>
		public CueValueEventArgs SelectedCue
		{
			get => _selectedCue;
			private set
			{
				_selectedCue = value;
				OnSelectedCueChanged();
				OnPropertyChanged("SelectedCue");
			}
		}

		public bool SelectedCueIsLocked
		{
			get => _selectedCueIsLocked;
			set
			{
				if (_selectedCueIsLocked == value) return;
				_selectedCueIsLocked = value;
				OnPropertyChanged("SelectedCueIsLocked");
			}
		}

		#endregion

		#region IReportsCueListBypasses

		/// <summary>
		/// Before the navigator has any params, this returns a one-element array holding false, so
		/// the Any properties below evaluate to false.
		/// </summary>
		public bool[] BypassInputActions => NavigatorViewModel.CueListParams == null
			? new bool[0x01]
			: NavigatorViewModel.CueListParams.BypassInputActions;

		public bool[] BypassOutputActions => NavigatorViewModel.CueListParams == null
			? new bool[0x01]
			: NavigatorViewModel.CueListParams.BypassOutputActions;

		/// <summary>
		/// ORs every flag in the array. For example, {false, true} gives true, and an empty array
		/// gives false.
		/// </summary>
		public bool BypassAnyInputAction
		{
			get
			{
				var returnValue = false;

				foreach (var bypass in BypassInputActions)
					returnValue |= bypass;

				return returnValue;
			}
		}

		public bool BypassAnyOutputAction
		{
			get
			{
				var returnValue = false;

				foreach (var bypass in BypassOutputActions)
					returnValue |= bypass;

				return returnValue;
			}
		}

		/// <summary>
		/// This and the following bypass flags are false while the navigator has no CueListParams.
		/// </summary>
		public bool BypassSkip => NavigatorViewModel.CueListParams != null
		                           && NavigatorViewModel.CueListParams.SkipBypass;

		public bool BypassTriggerTimes => NavigatorViewModel.CueListParams != null
		                           && NavigatorViewModel.CueListParams.BypassTriggerTimes;

		public bool BypassTransition => NavigatorViewModel.CueListParams != null
		                                && NavigatorViewModel.CueListParams.TransitionBypass;

		public bool BypassCrossfade => NavigatorViewModel.CueListParams != null
		                               && NavigatorViewModel.CueListParams.CrossfadeBypass;

		public bool BypassGroupEdit => NavigatorViewModel.CueListParams != null
		                               && NavigatorViewModel.CueListParams.GroupEditBypass;

		public bool BypassSceneIdEdit => NavigatorViewModel.CueListParams != null
		                                 && NavigatorViewModel.CueListParams.SceneIdBypass;

		public bool BypassGo => NavigatorViewModel.CueListParams != null
		                        && NavigatorViewModel.CueListParams.GoBypass;

		#endregion

		#region IReportsAutomationModifiers

		/// <summary>
		/// False until CueListParams exists.
		/// </summary>
		public bool GroupEditAll => NavigatorViewModel.CueListParams != null
		                            && NavigatorViewModel.CueListParams.GroupEditAll;

		private bool _editModeEnabled;

		/// <summary>
		/// Changed only by ToggleEditModeEnabled. SetCueSelected checks it before acting on a
		/// pending Copy or Move.
		/// </summary>
		public bool EditModeEnabled
		{
			get => _editModeEnabled;
			private set
			{
				if (_editModeEnabled == value)
					return;
				_editModeEnabled = value;
				OnPropertyChanged(nameof(EditModeEnabled));
			}
		}

		#endregion

		#region IReportsAutomationFilters

		public bool SelectedCueCanBeEdited => NavigatorViewModel.SelectedCueCanBeEdited;

		/// <summary>
		/// Falls back to PanelOnly while the navigator has no CueListParams.
		/// </summary>
		public CueLockMode LockMode => NavigatorViewModel.CueListParams?.LockMode ?? CueLockMode.PanelOnly;
		
		/// <summary>
		/// Derived from MainContentViewModel; its setter raises change notifications for both
		/// flags.
		/// </summary>
		public bool StoreRecallFilterSelected => MainContentViewModel is StoreRecallFilterViewModel;
		public bool FadeTimersFilterSelected => MainContentViewModel is FadeTimersViewModel;
		private CueListEditMode _cueListEditMode;
		private bool _previewModeEnabled;
		private CueValueEventArgs _selectedCue;
		private bool _selectedCueIsLocked;
		#endregion
		/// <summary>
		/// None means no copy or move is pending for the next SetCueSelected call.
		/// </summary>
		public enum CueListEditMode
		{
			None,
			Copy,
			Move
		}
	}
}
