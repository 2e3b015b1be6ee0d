/*
 * Shows and sets which remote controller, production automation (PA) or audio follow video (AFV),
 * drives each of two fader types of a path. Three assigner controls hold the PA fader choice, the
 * PA path list and the AFV fader choice. Their change events fan out to one Selector for the
 * Default fader and one for the Mute fader, and each Selector recomputes its item selections,
 * input validity and label from the parent's controls. A user choice goes from a Selector back to
 * the parent, which only requests new fader values, so the shown state changes when the controls
 * report the new values back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// Owns the three assigner controls and both selectors as children, and relays every control
    /// event to both selectors so their views stay in step.
    /// </summary>
    public class FaderRemoteControlViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The Description texts are what labels show, through ToDescription in GetLabel.
        /// </summary>
        public enum RemoteController
        {
            [Description("None")]
            None,

            [Description("PA")]
            ProductionAutomation,

            [Description("AFV")]
            AudioFollowVideo
        }

        /// <summary>
        /// Per-fader view of the controllers: one selectable item per RemoteController value,
        /// marked from whether the PA or AFV fader control currently names this selector's
        /// faderType.
        /// </summary>
        public class Selector : UIFramework.ViewModel, ILoadsInAssignerScope
        {
            /// <summary>
            /// One row of the selector, pairing a controller with its selected flag and input
            /// validity; it raises change notification only when a value really changes.
            /// </summary>
            public class SelectableController : UIFramework.ViewModel
            {
                private RemoteController controller;

                public RemoteController Controller
                {
                    get { return controller; }
                    set
                    {
                        if (controller != value)
                        {
                            controller = value;
                            OnPropertyChanged("Controller");
                        }
                    }
                }


                private bool isSelected;

                public bool IsSelected
                {
                    get { return isSelected; }
                    set
                    {
                        if (isSelected != value)
                        {
                            isSelected = value;
                            OnPropertyChanged("IsSelected");
                        }
                    }
                }

                /// <summary>
                /// Starts Invalid; the None item is never updated, so its value stays Invalid and
                /// is skipped when the overall validity is computed.
                /// </summary>
                private InputValidity inputValid = InputValidity.Invalid;

                public InputValidity InputValid
                {
                    get { return inputValid; }
                    set
                    {
                        if (inputValid != value)
                        {
                            inputValid = value;
                            OnPropertyChanged("InputValid");
                        }
                    }
                }
            }

            private readonly FaderRemoteControlViewModel parent;
            private readonly PathFaderType faderType;
            /// <summary>
            /// True only while the Enabled assigner control last reported a passive LED; it gates
            /// both the label and the invalid state.
            /// </summary>
            private bool isFaderSelected;
            private EventAssignerControl isFaderSelectedAssignerControl;
            private ReadOnlyObservableCollection<SelectableController> selectableControllers;
            /// <summary>
            /// Lookup from controller to its item, so the update methods can reach the PA, AFV and
            /// None rows directly.
            /// </summary>
            private readonly Dictionary<RemoteController, SelectableController> controllerMap;

            public Selector(FaderRemoteControlViewModel parent, PathFaderType faderType)
            {
                this.parent = parent;
                this.faderType = faderType;

                // Builds one unselected item per enum value, in declaration order: None,
                // ProductionAutomation, AudioFollowVideo.
                SelectableControllers = new ReadOnlyObservableCollection<SelectableController>(
                    // ReSharper disable once PossibleMultipleEnumeration
                    new ObservableCollection<SelectableController>(
                        ((RemoteController[])Enum.GetValues(typeof(RemoteController)))
                            .ToList()
                            .Select(controllerType => new SelectableController
                            {
                                Controller = controllerType,
                                IsSelected = false
                            })));

                // Keys cannot collide because each item comes from a distinct enum value.
                controllerMap = SelectableControllers.ToDictionary(c => c.Controller, c => c);
            }

            public ReadOnlyObservableCollection<SelectableController> SelectableControllers
            {
                get { return selectableControllers; }
                private set { selectableControllers = value; }
            }

            private string label = string.Empty;

            public string Label
            {
                get { return label; }
                set
                {
                    // Null is stored as an empty string, so label is never null and the Equals
                    // call cannot throw.
                    value = value ?? string.Empty;
                    if (!label.Equals(value))
                    {
                        label = value;
                        OnPropertyChanged("Label");
                    }
                }
            }

            private void OnFaderSelectedChanged(object sender, ValueEventArgs e)
            {
                var ledEvent = e as LedValueEventArgs;
                // Any event argument that is not an LED event, or an LED in another status, counts
                // as not selected.
                isFaderSelected = ledEvent != null && ledEvent.LedStatus == LedStatus.Passive;
                // Validity is refreshed first because it also depends on isFaderSelected; the
                // label follows.
                UpdateInputValidities();
                UpdateLabel();
            }

            public void UpdateLabel()
            {
                // While the fader is not selected the label is cleared, whatever the items hold.
                if (!isFaderSelected)
                {
                    Label = string.Empty;
                    return;
                }

                // If more than 1 selectable item has been selected:
                // concatenate text with '; ' as separator character, i.e. "PA; AFV"
                string returnString = null;
                foreach (var controller in controllerMap
                    .Where(controller => controller.Value.IsSelected))
                {
                    if (returnString == null)
                        returnString = GetLabel(controller.Key);
                    else
                        returnString += "; " + GetLabel(controller.Key);
                }

                // If no item is selected, returnString is still null here and the Label setter
                // turns it into an empty string.
                Label = returnString;

            }

            /// <summary>
            /// The PA label carries the path assignment, e.g. with one input path it becomes "PA
            /// Chan " plus that path's Regular value, and with two or more paths it becomes "PA *".
            /// </summary>
            private string GetLabel(RemoteController remoteController)
            {
                var label = remoteController.ToDescription();

                // Add description of quick control to appropriate label
                if (remoteController == RemoteController.ProductionAutomation)
                    label += " " + parent.PrintPaPathAssignment();

                return label;
            }

            public void UpdateSelectedStates()
            {
                // PA counts as selected only if its control exists, its output is valid and its
                // value equals this selector's fader type; AFV follows the same rule below.
                controllerMap[RemoteController.ProductionAutomation].IsSelected =
                    parent.PaFader != null &&
                    parent.PaFader.OutputValid == OutputValidity.Valid && parent.PaFader.Value == faderType;
                controllerMap[RemoteController.AudioFollowVideo].IsSelected =
                    parent.AfvFader != null &&
                    parent.AfvFader.OutputValid == OutputValidity.Valid && parent.AfvFader.Value == faderType;
                
                // Must run after the PA and AFV rows are set, since None is selected exactly when
                // neither of them is.
                controllerMap[RemoteController.None].IsSelected = !controllerMap.Any(controller =>
                    controller.Key != RemoteController.None && controller.Value.IsSelected);
                
                // The label is rebuilt because the set of selected rows may have changed.
                UpdateLabel();
            }

            public void UpdateInputValidities()
            {
                // Mirrors the input validity of the PA and AFV controls onto their rows.
                controllerMap[RemoteController.ProductionAutomation].InputValid = parent.PaFader.InputValid;
                controllerMap[RemoteController.AudioFollowVideo].InputValid = parent.AfvFader.InputValid;

                // Reports Invalid only when the fader is selected and the PA or AFV row is
                // invalid; otherwise, including while the fader is not selected, it reports Valid.
                InputValid = (isFaderSelected && controllerMap.Any(controller => 
                    controller.Key != RemoteController.None && controller.Value.InputValid == InputValidity.Invalid)
                ) ? 
                    InputValidity.Invalid : InputValidity.Valid;
            }


            /// <summary>
            /// Does not change any row itself; the rows follow later through the parent's fader
            /// event handlers.
            /// </summary>
            public void RequestSelection(RemoteController controller)
            {
                parent.RequestFaderSelection(faderType, controller);
            }

            /// <summary>
            /// Overall validity of this selector, separate from each row's InputValid.
            /// </summary>
            private InputValidity _inputValid = InputValidity.Invalid;

            public InputValidity InputValid
            {
                get { return _inputValid; }
                set
                {
                    if (_inputValid != value)
                    {
                        _inputValid = value;
                        OnPropertyChanged("InputValid");
                    }
                }
            }

            public void LoadInScope(AssignerScope assignerScope)
            {
                // The control name is the scope prefix plus the fader type's description plus
                // ".Enabled", using the regularity, regular and index of the given scope.
                isFaderSelectedAssignerControl = new EventAssignerControl(
                    assignerScope.NamePrefix + faderType.ToDescription() + ".Enabled",
                    assignerScope.Regularity,
                    assignerScope.Regular,
                    assignerScope.Index);
                // The handler passes the selector as sender; the original sender is dropped.
                isFaderSelectedAssignerControl.DisplayChanged +=
                    (_, e) => OnFaderSelectedChanged(this, e);
            }
        }

        public FaderRemoteControlViewModel()
        {
            // The selectors are built first and only store the parent reference, so they do not
            // read the fader controls before those are assigned.
            AddChildren(
                PrimaryFaderSelector = new Selector(this, PathFaderType.Default),
                SecondaryFaderSelector = new Selector(this, PathFaderType.Mute),
                PaFader = new EnumAssignerControlViewModel<PathFaderType>(),
                PaPathList = new PathListAssignerControlViewModel(),
                AfvFader = new EnumAssignerControlViewModel<PathFaderType>()
            );

            // Value and output validity both feed the selection rule, so both events trigger a
            // selection update; input validity has its own path.
            PaFader.ValueChanged += UpdateQCSelectionStates;
            PaFader.OutputValidityChanged += UpdateQCSelectionStates;
            PaFader.InputValidityChanged += UpdateQCInputValidityStates;

            // Path list changes only affect the PA label text, so only the labels are rebuilt.
            PaPathList.PathIdsValueChanged += UpdateQCLabels;

            AfvFader.ValueChanged += UpdateQCSelectionStates;
            AfvFader.OutputValidityChanged += UpdateQCSelectionStates;
            AfvFader.InputValidityChanged += UpdateQCInputValidityStates;

            // Initial pass so the rows and validity match the controls before any event arrives;
            // with no fader selected yet, the labels come out empty and validity Valid.
            UpdateQCSelectionStates();
            UpdateQCInputValidityStates();
            UpdateQCLabels();
        }


        private EnumAssignerControlViewModel<PathFaderType> paFader;

        public EnumAssignerControlViewModel<PathFaderType> PaFader
        {
            get { return paFader; }
            private set { paFader = value; }
        }


        private PathListAssignerControlViewModel paPathList;

        public PathListAssignerControlViewModel PaPathList
        {
            get { return paPathList; }
            private set { paPathList = value; }
        }

        private EnumAssignerControlViewModel<PathFaderType> afvFader;

        public EnumAssignerControlViewModel<PathFaderType> AfvFader
        {
            get { return afvFader; }
            private set { afvFader = value; }
        }

        private Selector primarySelector;

        public Selector PrimaryFaderSelector
        {
            get { return primarySelector; }
            private set { primarySelector = value; }
        }

        private Selector secondarySelector;

        public Selector SecondaryFaderSelector
        {
            get { return secondarySelector; }
            private set { secondarySelector = value; }
        }

        /// <summary>
        /// The optional parameters let one method serve both as an event handler and as a plain
        /// call from the constructor.
        /// </summary>
        private void UpdateQCSelectionStates(object _ = null, EventArgs __ = null)
        {
            PrimaryFaderSelector.UpdateSelectedStates();
            SecondaryFaderSelector.UpdateSelectedStates();
        }

        private void UpdateQCInputValidityStates(object _ = null, EventArgs __ = null)
        {
            PrimaryFaderSelector.UpdateInputValidities();
            SecondaryFaderSelector.UpdateInputValidities();
        }

        private void UpdateQCLabels(object _ = null, EventArgs __ = null)
        {
            PrimaryFaderSelector.UpdateLabel();
            SecondaryFaderSelector.UpdateLabel();
        }

        /// <summary>
        /// Text appended to the PA label: empty when the path list holds no ids, "---" for an empty
        /// list, "Chan " or "Master " plus the Regular value for a single path, "*" for several
        /// paths.
        /// </summary>
        private string PrintPaPathAssignment()
        {
            if (PaPathList.PathIds == null)
                return string.Empty;

            var pathIdCount = PaPathList.PathIds.Count;

            switch (pathIdCount)
            {
                case 0:
                    return "---";

                case 1:
                    // Input regularity is shown as a channel; any other regularity is shown as a
                    // master.
                    return (PaPathList.PathIds[0].Regularity == AssignerRegularity.Input ? "Chan " : "Master ")
                           + PaPathList.PathIds[0].Regular;
                default:
                    return "*";
            }
        }

        /// <summary>
        /// Turns a selector choice into requests on the fader controls for the given fader type.
        /// </summary>
        private void RequestFaderSelection(PathFaderType faderType, RemoteController remoteController)
        {
            switch (remoteController)
            {
                // Clears only the faders pointing at this fader type, so choosing None on the
                // Default selector leaves a fader assigned to Mute untouched.
                case RemoteController.None:
                    if (PaFader.Value == faderType)
                        PaFader.RequestSetValue(PathFaderType.Off);

                    if (AfvFader.Value == faderType)
                        AfvFader.RequestSetValue(PathFaderType.Off);

                    break;

                // Sets only the PA fader; the AFV fader is left unchanged, so both can end up
                // naming the same fader type.
                case RemoteController.ProductionAutomation:
                    PaFader.RequestSetValue(faderType);
                    break;

                case RemoteController.AudioFollowVideo:
                    AfvFader.RequestSetValue(faderType);
                    break;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // All child and control names below get the "FaderRemoteControl." prefix; the extended
            // scope is disposed after loading.
            using (var extendedScope = assignerScope.Extend("FaderRemoteControl."))
            {
                LoadAllScopedChildren(extendedScope);

                // Binds each fader control to its name inside the extended scope, e.g. the PA
                // fader under "PA.Fader".
                extendedScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {PaFader, "PA.Fader"},
                    {PaPathList, "PA.PathList"},
                    {AfvFader, "AFV.Fader"}
                });
            }
        }
    }
}
