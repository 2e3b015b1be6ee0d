/*
 * Builds the compact automation panel, which holds a cue text display and a timecode display, a
 * timecode source selector, a fire button, two scene-list buttons, three operation-mode buttons
 * (theatre, concert, hybrid) and the cue control and cue list. The cue control, the cue list and
 * RequestSelectCue all share one CueListDetailsAssignerControl. The constructor creates these
 * children and wires events: the fire button's colour becomes the mode buttons' on-colour, a mode
 * button turning on becomes ControlMode, and a cue-selection request is sent as a select message.
 * Load registers the controls by name in assigner scopes, and BuildGroups declares the same names
 * in a control group and a function group. FirstViewAttached assigns functions to that group and
 * LastViewDetached removes them.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.ViewModel.Helper;
using System;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.CueAutomation
{
	public class SmallAutomationViewModel : SelectablePanelViewModel
	{
		#region Public Properties

		/// <summary>
		/// This is the colour the three mode buttons show when on. The fire button's main colour
		/// sets it through MasterColour.
		/// </summary>
		private LedColourType _masterColour;
		private readonly ValueDisplayStringViewModel _selectedCueText;
		private readonly ValueDisplayStringViewModel _timecodeDisplayString;
		private readonly LedSwitchAssignerControlViewModel _fireSelectedCueViewModel;
		/// <summary>
		/// Each mode helper wraps an LED control, and whichever one last turned on is stored in
		/// _controlMode.
		/// </summary>
		private readonly ColourLedAssignerControlHelper _theatreScrollViewModel;
		private readonly ColourLedAssignerControlHelper _concertScrollViewModel;
		private readonly ColourLedAssignerControlHelper _hybridScrollViewModel;
		private readonly SmallCueControlViewModel _smallCueControlViewModel;
		private readonly CueListViewModel _cueListViewModel;
		/// <summary>
		/// Shared by the cue control, the cue list and RequestSelectCue, so all three work on the
		/// same selected cue and request. It is created under the name "CueListDetails" with
		/// LiveControl regularity 1, which matches BuildGroups.
		/// </summary>
		private readonly CueListDetailsAssignerControl _cueListDetailsAssignerControl;
		private readonly LedSwitchAssignerControlViewModel _toggleSceneListViewModel;
		private readonly TimecodeSourceSelectionViewModel _timecodeSource;
		private readonly LedSwitchAssignerControlViewModel _scrollSceneListViewModel;
		private ColourLedAssignerControlHelper _controlMode;

		public LedColourType MasterColour
		{
			get => _masterColour;
			// The new colour is pushed into all three mode helpers before the change is raised, so
			// the helpers already carry it when the notification goes out.
			set
			{
				_masterColour = value;
				_theatreScrollViewModel.OnColour = _masterColour;
				_concertScrollViewModel.OnColour = _masterColour;
				_hybridScrollViewModel.OnColour = _masterColour;
				OnPropertyChanged(nameof(MasterColour));
			}
		}

		public ValueDisplayStringViewModel SelectedCueText => _selectedCueText;

		public ValueDisplayStringViewModel TimecodeDisplayString => _timecodeDisplayString;

		public TimecodeSourceSelectionViewModel TimecodeSource => _timecodeSource;

		public LedSwitchAssignerControlViewModel FireSelectedCueViewModel => _fireSelectedCueViewModel;

		public LedSwitchAssignerControlViewModel ToggleSceneListViewModel => _toggleSceneListViewModel;

		/// <summary>
		/// The constructor sets this to the concert helper, and the mode handlers replace it
		/// whenever a mode LED turns on.
		/// </summary>
		public ColourLedAssignerControlHelper ControlMode
		{
			get => _controlMode;
			set
			{
				_controlMode = value;
				OnPropertyChanged(nameof(ControlMode));
			}
		}

		public SmallCueControlViewModel SmallCueControlViewModel => _smallCueControlViewModel;

		public CueListViewModel CueListViewModel => _cueListViewModel;

		public LedSwitchAssignerControlViewModel ScrollSceneListViewModel => _scrollSceneListViewModel;

		/// <summary>
		/// It is created only when the constructor is asked for a selectable panel, and otherwise
		/// stays null.
		/// </summary>
		public LedSwitchAssignerControlViewModel PanelSelect { get; private set; }

		#endregion
		
		#region Construct

		/// <summary>
		/// In design mode the constructor returns at once, so every child field stays null and no
		/// events are wired. The mode helpers get OnColour from MasterColour, which at that point
		/// still holds the field's default value until the fire button reports a colour. With
		/// useSelectablePanelViewModel true, the panel also publishes an "AutomationSelected"
		/// switch through SelectableViewControls.
		/// </summary>
		public SmallAutomationViewModel(bool useSelectablePanelViewModel)
		{
			// Don't do anything if we are in design mode.
			if (UtilsLib.ProcessUtil.IsInDesignMode) return;

			// Initialise the view models
			_cueListDetailsAssignerControl = new CueListDetailsAssignerControl("CueListDetails", AssignerRegularity.LiveControl, 1, 0);

			// Create child view models.
			AddChildren(_selectedCueText = new ValueDisplayStringViewModel(),
				_timecodeDisplayString = new ValueDisplayStringViewModel(),
				_timecodeSource = new TimecodeSourceSelectionViewModel(),
				_fireSelectedCueViewModel = new LedSwitchAssignerControlViewModel(),
				_toggleSceneListViewModel = new LedSwitchAssignerControlViewModel(),
				_scrollSceneListViewModel = new LedSwitchAssignerControlViewModel(),
				_theatreScrollViewModel = new ColourLedAssignerControlHelper() { OnColour = MasterColour },
				_concertScrollViewModel = new ColourLedAssignerControlHelper() { OnColour = MasterColour },
				_hybridScrollViewModel = new ColourLedAssignerControlHelper() { OnColour = MasterColour },
				_smallCueControlViewModel = new SmallCueControlViewModel(_cueListDetailsAssignerControl),
				_cueListViewModel = new CueListViewModel(_cueListDetailsAssignerControl, _cueListDetailsAssignerControl)
			);

			// Event subscriptions
			_fireSelectedCueViewModel.MainColourChanged += FireSelectedCueViewModel_MainColourChanged;
			// A change of the requested cue id runs RequestSelectCue.
			_cueListDetailsAssignerControl.RequestSelectCueUniqueIdChanged += CueListDetailsAssignerControlOnRequestSelectCueUniqueIdChanged;

			if (useSelectablePanelViewModel)
			{
				SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
				{
					{"AutomationSelected", PanelSelect = new LedSwitchAssignerControlViewModel()},
				};
			}

			// Concert is the starting mode, and it is set before the mode handlers are attached,
			// so it does not depend on any LED state.
			ControlMode = _concertScrollViewModel;
			// The handlers act only when an LED turns on. An LED turning off leaves ControlMode
			// unchanged, so the last mode switched on stays in place.
			_theatreScrollViewModel.LedAssignerControlViewModel.BoolStateChanged += TheatreSelected_BoolStateChanged;
			_concertScrollViewModel.LedAssignerControlViewModel.BoolStateChanged += ConcertScrollViewModel_BoolStateChanged;
			_hybridScrollViewModel.LedAssignerControlViewModel.BoolStateChanged += HybridScrollViewModel_BoolStateChanged;
		}

		private void FireSelectedCueViewModel_MainColourChanged(object sender, EventArgs e)
		{
			// The type check guards the cast, and the colour then reaches all three mode buttons
			// through the MasterColour setter.
			if (sender is LedSwitchAssignerControlViewModel led)
			{
				MasterColour = led.MainColour;
			}
		}

		private void CueListDetailsAssignerControlOnRequestSelectCueUniqueIdChanged(object sender, EventArgs e)
		{
			RequestSelectCue();
		}

		/// <summary>
		/// The theatre selected event handler.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The event args.
		/// </param>
		private void TheatreSelected_BoolStateChanged(object sender, EventArgs e)
		{
			// The as cast gives null for any sender that is not an LED control, and such events
			// are ignored.
			var led = sender as LedAssignerControlViewModel;
			if (led != null)
			{
				if (led.BoolLedState)
				{
					ControlMode = _theatreScrollViewModel;
				}
			}
		}

		/// <summary>
		/// The concert selected event handler.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The event args.
		/// </param>
		private void ConcertScrollViewModel_BoolStateChanged(object sender, EventArgs e)
		{
			var led = sender as LedAssignerControlViewModel;
			if (led != null)
			{
				if (led.BoolLedState)
				{
					ControlMode = _concertScrollViewModel;
				}
			}
		}

		/// <summary>
		/// The hybrid selected event handler.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The event args.
		/// </param>
		private void HybridScrollViewModel_BoolStateChanged(object sender, EventArgs e)
		{
			var led = sender as LedAssignerControlViewModel;
			if (led != null)
			{
				if (led.BoolLedState)
				{
					ControlMode = _hybridScrollViewModel;
				}
			}
		}

		public void RequestSelectCue()
		{
			// For example, if the selected cue's UniqueId is 7 and the request is 7, nothing is
			// sent, while a request of 9 sends a SelectCueValueEventArgs for 9. Comparing first
			// avoids selecting a cue that is already selected.
			if (_cueListDetailsAssignerControl.SelectedCue.UniqueId != _cueListDetailsAssignerControl.RequestSelectCueUniqueId)
			{
				_cueListDetailsAssignerControl.Send(new SelectCueValueEventArgs(_cueListDetailsAssignerControl.RequestSelectCueUniqueId));
			}
		}

		#endregion

		#region Assignment

		/// <summary>
		/// Load all view model controls into the scope of an <see cref="AssignerScope"/>
		/// </summary>
		public override void Load()
		{
			// Base loading runs first, and then the children are registered in two separate
			// scopes.
			base.Load();

			// Controls - Plant data self-assembled Controls, no function
			using (var scope = new AssignerScope { Regularity = AssignerRegularity.ChangeableHardware })
			{
				// The display and scene-list controls go into the ChangeableHardware scope. Their
				// names must match those added to AutomationControls in BuildGroups.
				scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ (IBuildsAssignerControl)SelectedCueText, "SelectedCueText" },
					{ (IBuildsAssignerControl)TimecodeDisplayString, "TimecodeDisplay" },
					{ (IBuildsAssignerControl)TimecodeSource, "TimecodeSource" },
					{ (IBuildsAssignerControl)ToggleSceneListViewModel, "ToggleSceneList" },
					{ (IBuildsAssignerControl)ScrollSceneListViewModel, "ScrollSceneList" }
				});
			}

			// Controls & functions - User programmable Controls and functions into Routes
			using (var scope = new AssignerScope { Regularity = AssignerRegularity.LiveControl, Regular = 1 })
			{
				// SmallCueControlViewModel implements ILoadsInAssignerScope, and its LoadInScope
				// builds the CueProgress control. Here that happens in this LiveControl scope with
				// Regular 1, the same regularity and number BuildGroups gives CueProgress.
				scope.Load(SmallCueControlViewModel);
				// The mode entries register the inner LED view models, the same objects whose
				// BoolStateChanged events drive ControlMode.
				scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
				{
					{ (IBuildsAssignerControl)_fireSelectedCueViewModel, "FireSelectedCue" },
					{ (IBuildsAssignerControl)_theatreScrollViewModel.LedAssignerControlViewModel, "AutomationTheatreMode" },
					{ (IBuildsAssignerControl)_concertScrollViewModel.LedAssignerControlViewModel, "AutomationConcertMode" },
					{ (IBuildsAssignerControl)_hybridScrollViewModel.LedAssignerControlViewModel, "AutomationHybridMode" }
				});
			}
		}

		/// <summary>
		/// Static, so the groups can be declared without an instance. The names added here pair
		/// with those registered in Load and with the CueListDetails control. The group ids must
		/// match the ones used in FirstViewAttached and LastViewDetached.
		/// </summary>
		public static void BuildGroups()
		{
			// Controls - Plant data self-assembled Controls, no function - AssignerRegularity.ChangeableHardware
			var controlsGroup = new ControlGroup("AutomationControls", AssignerRegularity.ChangeableHardware, 0, 0);
			controlsGroup.AddControl("SelectedCueText");
			controlsGroup.AddControl("TimecodeDisplay");
			controlsGroup.AddControl("TimecodeSource");

			// Controls & functions - User programmable Controls and functions - AssignerRegularity.LiveControl
			controlsGroup.AddControl("FireSelectedCue", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("AutomationTheatreMode", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("AutomationConcertMode", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("AutomationHybridMode", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("CueListDetails", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("CueProgress", AssignerRegularity.LiveControl, 1);
			controlsGroup.AddControl("ToggleSceneList");
			controlsGroup.AddControl("ScrollSceneList");

			// Automation - Assigner Functions

			var functionsGroup = new FunctionGroup("AutomationFunctions", AssignerRegularity.FunctionInput, 0, 0);

			// Controls - Plant data self-assembled
			functionsGroup.AddFunction("Selected Cue Text", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("CurrentTimecode", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("TimecodeSource", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);

			// Controls & functions - User programmable Controls and functions
			functionsGroup.AddFunction("Cue Navigator Fire", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("Cue Navigator Operation Mode Theatre", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("Cue Navigator Operation Mode Concert", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("Cue Navigator Operation Mode Hybrid", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("Cue Navigator Display", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			functionsGroup.AddFunction("Cue Navigator Progress", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
			// SceneListToggle is the one function placed at AssignerFunctionLocation.Right, and
			// the others use TopLeft.
			functionsGroup.AddFunction("SceneListToggle", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.Right);
			functionsGroup.AddFunction("Cue Navigator Scroll", AssignerRegularity.FunctionInput, 0, 0, AssignerFunctionLocation.TopLeft);
		}

		/// <summary>
		/// Allow controls to be categorised and routed
		/// </summary>
		public override void FirstViewAttached()
		{
			// Pairs the AutomationControls group with the AutomationFunctions group, using the
			// same names, regularities and numbers as BuildGroups.
			Singleton<AssignerGroups.GroupManager>.Instance.Assign(
				new ControlGroupId("AutomationControls", AssignerRegularity.ChangeableHardware, 0, 0),
				new FunctionGroupId("AutomationFunctions", AssignerRegularity.FunctionInput, 0, 0)
			);
		}

		/// <summary>
		/// Prevent controls from being assigned
		/// </summary>
		public override void LastViewDetached()
		{
			// Undoes FirstViewAttached by leaving the control group with no functions.
			Singleton<AssignerGroups.GroupManager>.Instance.AssignNoFunctions(new ControlGroupId("AutomationControls", AssignerRegularity.ChangeableHardware, 0, 0));
		}

		#endregion
	}
}
