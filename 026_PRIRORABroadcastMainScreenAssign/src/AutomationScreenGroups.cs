/*
 * Describes one automation screen for the assigner as three related structures: a tree of named
 * controls, a tree of named functions, and groups of named switch selections. The two trees share
 * one shape: a page root holding root buttons, a cue navigator with three nested subgroups, cue
 * list buttons, details buttons, and a details actions group with Input and Output subgroups. Each
 * control list has the same number of entries, in the same order, as the matching function list.
 * The selection groups reuse the function names registered for the root buttons and the list and
 * details buttons. Two static specifiers are the only shared state, and they supply every group
 * id.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.Functions;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Fills the GroupBuilder hooks for control groups, function groups and selection functions;
    /// the class keeps no instance fields, so every group it creates lives in locals.
    /// </summary>
    public class AutomationScreenGroups : GroupBuilder
    {
        #region Group Names

        /// <summary>
        /// Every control group id in this class is built from this specifier, including the
        /// top-level one. Its numeric arguments are passed through as given.
        /// </summary>
        private static readonly ControlGroupSpecifier lastCancel = new ControlGroupSpecifier(NetworkTypes.AssignerRegularity.Controllable, 1, 0);
        /// <summary>
        /// Every function group id in this class is built from this specifier, including the
        /// top-level one, and it uses Fixed regularity where the control side uses Controllable.
        /// </summary>
        private static readonly FunctionGroupSpecifier captionInstance = new FunctionGroupSpecifier(NetworkTypes.AssignerRegularity.Fixed, 0, 0);

        /// <summary>
        /// Static initializers run in textual order, so this line needs lastCancel to be declared
        /// above it; if it were moved higher, lastCancel would still be null when ToControlGroupId
        /// is called. This field is public and not readonly.
        /// </summary>
        public static NetworkTypes.ControlGroupId TopLevelControlGroupId = lastCancel.ToControlGroupId("AutomationScreenControls");
        /// <summary>
        /// The same ordering rule applies here: captionInstance must be initialized before this
        /// line runs.
        /// </summary>
        public static NetworkTypes.FunctionGroupId TopLevelFunctionGroupId = captionInstance.ToFunctionGroupId("AutomationScreenFunctions");
        #endregion

        #region Control Groups

        /// <summary>
        /// Each subgroup is attached to its parent straight after it is created and is then filled,
        /// so the order of AddControl calls inside a group sets the order of its controls.
        /// </summary>
        protected override void BuildControlGroups()
        {
            #region Root Buttons

            //
            // Root Buttons
            //
            var pageGroup = new ControlGroup(TopLevelControlGroupId);

            // The name given to a group id is also the prefix of every control name in that group.
            // For example, this group "AutomationRootButtons" holds
            // "AutomationRootButtons.SceneViewSelected", and the same pattern runs through every
            // group below.
            var pageButtonControlGroup = new ControlGroup(lastCancel.ToControlGroupId("AutomationRootButtons"));
            pageGroup.AddControlGroup(pageButtonControlGroup);

            // These seven controls line up, one for one in order, with the seven functions of the
            // root button function group, from SelectAutomationSceneView down to ShowSceneDetails.
            pageButtonControlGroup.AddControl("AutomationRootButtons.SceneViewSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.StoreFilterSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.RecallFilterSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.FaderTimesSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.GlobalModeSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.SceneModeSelected");
            pageButtonControlGroup.AddControl("AutomationRootButtons.ShowSceneDetails");

            #endregion

            #region Cue Navigator

            //
            // Cue Navigator
            //
            var navigatorControlGroup = new ControlGroup(lastCancel.ToControlGroupId("Navigator"));
            // The navigator holds its own controls and also three nested subgroups:
            // Navigator.Controls, TriggerTimer and CrossfadeTimer.
            pageGroup.AddControlGroup(navigatorControlGroup);
            // These nine controls match the nine functions of the Navigator function group in
            // count and order, from "Cue Navigator Display" through the two Disable Navigation
            // entries.
            navigatorControlGroup.AddControl("Navigator.CueListDisplay");
            navigatorControlGroup.AddControl("Navigator.New");
            navigatorControlGroup.AddControl("Navigator.Store");
            navigatorControlGroup.AddControl("Navigator.Up");
            navigatorControlGroup.AddControl("Navigator.Down");
            navigatorControlGroup.AddControl("Navigator.Fire");
            navigatorControlGroup.AddControl("Navigator.ModeName");
            navigatorControlGroup.AddControl("Navigator.DisableTileNavigation");
            navigatorControlGroup.AddControl("Navigator.DisableGuiNavigation");

            //
            // Cue Navigator Controls
            //
            var rootNavigatorControlGroup = new ControlGroup(lastCancel.ToControlGroupId("Navigator.Controls"));
            // This group's id name is "Navigator.Controls", while the matching function group is
            // named "NavigatorControls". The two ids also come from different specifiers.
            navigatorControlGroup.AddControlGroup(rootNavigatorControlGroup);

            // New and Store appear both here and in the parent group under different control
            // names. This matches "Cue Navigator New" and "Cue Navigator Store" being added to
            // both the Navigator and NavigatorControls function groups.
            rootNavigatorControlGroup.AddControl("Navigator.Controls.New");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.Store");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.UndoFire");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.AutoStore");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.Preview");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.Home");
            // Sits at the same position as "Cue Navigator Auto ID" in the function list. The names
            // do not match as text, so the shared position is the only link shown between them.
            rootNavigatorControlGroup.AddControl("Navigator.Controls.AutoRenumberId");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.OperationModeConcert");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.OperationModeTheatre");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.OperationModeHybrid");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.RecallModeSimple");
            // Sits at the same position as "Cue Navigator Recall Mode RolledUp", and Relative and
            // Absolute below pair with "Rel" and "Abs" in the same way.
            rootNavigatorControlGroup.AddControl("Navigator.Controls.RecallModeAccumulative");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.Relative");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.Absolute");

            // These three GroupEdit controls sit at the positions of "Cue Navigator Group Edit
            // From Press" and two entries that are both named "Cue Navigator Group Edit".
            rootNavigatorControlGroup.AddControl("Navigator.Controls.GroupEdit.PressButton");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.GroupEdit.PressHoldButton");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.GroupEdit.StatusLed");

            rootNavigatorControlGroup.AddControl("Navigator.Controls.ReorderCueList");

            // The four enable and disable controls come last in this group, in the same order as
            // the four matching functions.
            rootNavigatorControlGroup.AddControl("Navigator.Controls.EnableAllInputs");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.DisableAllInputs");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.EnableAllOutputs");
            rootNavigatorControlGroup.AddControl("Navigator.Controls.DisableAllOutputs");

            // TriggerTimer is nested under the navigator, not the page. Its one control sits at
            // the position of the CurrentTimecode function.
            var triggerTimerControlGroup = new ControlGroup(lastCancel.ToControlGroupId("TriggerTimer"));
            navigatorControlGroup.AddControlGroup(triggerTimerControlGroup);
            triggerTimerControlGroup.AddControl("TriggerTimer.CurrentTimecode");

            // Also nested under the navigator. Its two filter controls match "Selected Cue
            // Crossfade Filter" and "Default Crossfade Filter" in order.
            var crossfadeTimerControlGroup = new ControlGroup(lastCancel.ToControlGroupId("CrossfadeTimer"));
            navigatorControlGroup.AddControlGroup(crossfadeTimerControlGroup);
            crossfadeTimerControlGroup.AddControl("CrossfadeTimer.SelectedCueCrossfadeFilter");
            crossfadeTimerControlGroup.AddControl("CrossfadeTimer.DefaultCrossfadeFilter");

            #endregion

            #region Cue List Buttons

            //
            // Cue List Buttons
            //
            var listButtonControlGroup = new ControlGroup(lastCancel.ToControlGroupId("AutomationListButtons"));
            // The list buttons are attached to the page root, so they are siblings of the
            // navigator and not inside it.
            pageGroup.AddControlGroup(listButtonControlGroup);

            // These seven controls follow the same order as the seven SelectAutomationCue
            // functions and the seven selections in ReduceView.
            listButtonControlGroup.AddControl("AutomationListButtons.ControlsSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.TriggerTimeSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.InputActionsSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.OutputActionsSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.SceneNotesSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.TransitionSelected");
            listButtonControlGroup.AddControl("AutomationListButtons.GroupSelected");

            // Uses the same seven suffixes as the list buttons under a different prefix. On the
            // function side both groups register identical function names.
            var detailsTopLevelButtonsControlGroup = new ControlGroup(lastCancel.ToControlGroupId("AutomationDetailsButtons"));
            pageGroup.AddControlGroup(detailsTopLevelButtonsControlGroup);
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.ControlsSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.TriggerTimeSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.InputActionsSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.OutputActionsSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.SceneNotesSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.TransitionSelected");
            detailsTopLevelButtonsControlGroup.AddControl("AutomationDetailsButtons.GroupSelected");
            

            // This group holds the event list display directly, plus Input and Output subgroups
            // that have the same shape as each other.
            var detailsActionControlGroup = new ControlGroup(lastCancel.ToControlGroupId("AutomationDetailsActionsControls"));
            pageGroup.AddControlGroup(detailsActionControlGroup);
            detailsActionControlGroup.AddControl("AutomationDetailsActionsControls.EventListDisplay");

            // Each of the Input and Output subgroups holds an ActionsListDisplay and a
            // CueListDisplay. Both CueListDisplay controls line up with a function named "Cue
            // Navigator List".
            var actionsGroupInput = new ControlGroup(lastCancel.ToControlGroupId("AutomationDetailsActionsControls.Input"));
            detailsActionControlGroup.AddControlGroup(actionsGroupInput);
            actionsGroupInput.AddControl("AutomationDetailsActionsControls.Input.ActionsListDisplay");
            actionsGroupInput.AddControl("AutomationDetailsActionsControls.Input.CueListDisplay");


            var actionsGroupOutput = new ControlGroup(lastCancel.ToControlGroupId("AutomationDetailsActionsControls.Output"));
            detailsActionControlGroup.AddControlGroup(actionsGroupOutput);
            actionsGroupOutput.AddControl("AutomationDetailsActionsControls.Output.ActionsListDisplay");
            actionsGroupOutput.AddControl("AutomationDetailsActionsControls.Output.CueListDisplay");

            #endregion
        }

        #endregion

        #region Function Groups

        /// <summary>
        /// Builds the function tree in the same shape and order as BuildControlGroups. Some group
        /// names differ from the control side: "NavigatorControls", "ListButtons" and
        /// "DetailsButtons" stand against "Navigator.Controls", "AutomationListButtons" and
        /// "AutomationDetailsButtons".
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            #region Page functions

            //
            // Page fucntions
            //
            var pageGroup = new FunctionGroup(TopLevelFunctionGroupId);

            var pageButtonFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("AutomationRootButtons"));
            pageGroup.AddFunctionGroup(pageButtonFunctionGroup);

            // The six root functions with Screen location are exactly the six that CheckCommand
            // places in selection groups.
            pageButtonFunctionGroup.AddFunction("SelectAutomationSceneView", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            pageButtonFunctionGroup.AddFunction("SelectAutomationStoreFilter", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            pageButtonFunctionGroup.AddFunction("SelectAutomationRecallFilter", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            pageButtonFunctionGroup.AddFunction("SelectAutomationFadeTimers", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            pageButtonFunctionGroup.AddFunction("SelectAutomationGlobalMode", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            pageButtonFunctionGroup.AddFunction("SelectAutomationSceneMode", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            // ShowSceneDetails is the only root button function with Internal location, and no
            // selection group lists it.
            pageButtonFunctionGroup.AddFunction("ShowSceneDetails", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Internal);

            #endregion

            #region Cue Navigator

            //
            // Cue Navigator
            //
            var navigatorFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("Navigator"));
            pageGroup.AddFunctionGroup(navigatorFunctionGroup);
            // Most navigator entries use the overload that takes only a name. Only the two Disable
            // Navigation entries pass explicit regularity and location.
            navigatorFunctionGroup.AddFunction("Cue Navigator Display");
            navigatorFunctionGroup.AddFunction("Cue Navigator New");
            navigatorFunctionGroup.AddFunction("Cue Navigator Store");
            navigatorFunctionGroup.AddFunction("Cue Navigator Up");
            navigatorFunctionGroup.AddFunction("Cue Navigator Down");
            navigatorFunctionGroup.AddFunction("Cue Navigator Fire");
            navigatorFunctionGroup.AddFunction("Cue Navigator Mode Name");
            // These two use NamedMandatory with Internal location, the same settings as
            // ShowSceneDetails.
            navigatorFunctionGroup.AddFunction("Cue Navigator Disable Tile Navigation", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Internal);
            navigatorFunctionGroup.AddFunction("Cue Navigator Disable Gui Navigation", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Internal);

            //
            // Cue Navigator Controls
            //
            var navigatorControlsFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("NavigatorControls"));
            navigatorFunctionGroup.AddFunctionGroup(navigatorControlsFunctionGroup);
            // This group holds 22 functions against the 22 controls of Navigator.Controls.
            // Inserting or removing one here without doing the same there would shift the order
            // match for every later entry.
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator New");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Store");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Undo Fire");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Auto Store");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Preview");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Home");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Auto ID");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Operation Mode Concert");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Operation Mode Theatre");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Operation Mode Hybrid");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Recall Mode Simple");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Recall Mode RolledUp");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Rel");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Abs");

            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Group Edit From Press");
            // "Cue Navigator Group Edit" is added twice, once at the PressHoldButton position and
            // once at the StatusLed position.
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Group Edit");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Group Edit");

            navigatorControlsFunctionGroup.AddFunction("Cue Navigator Reorder Cue List");

            navigatorControlsFunctionGroup.AddFunction("Cue Navigator EnableAllInputs");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator DisableAllInputs");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator EnableAllOutputs");
            navigatorControlsFunctionGroup.AddFunction("Cue Navigator DisableAllOutputs");

            var triggerTimerFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("TriggerTimer"));
            navigatorFunctionGroup.AddFunctionGroup(triggerTimerFunctionGroup);
            // CurrentTimecode is the one explicit call that passes Fixed regularity and gives no
            // location argument.
            triggerTimerFunctionGroup.AddFunction("CurrentTimecode", NetworkTypes.AssignerRegularity.Fixed, 0, 0);

            var crossfadeTimerFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("CrossfadeTimer"));
            navigatorFunctionGroup.AddFunctionGroup(crossfadeTimerFunctionGroup);
            crossfadeTimerFunctionGroup.AddFunction("Selected Cue Crossfade Filter");
            crossfadeTimerFunctionGroup.AddFunction("Default Crossfade Filter");

            #endregion

            #region Cue List Buttons

            //
            // Cue List Buttons
            //
            var listButtonFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("ListButtons"));
            // The function names in the list button and details button groups are identical. They
            // are also the names of the seven selections built in ReduceView.
            pageGroup.AddFunctionGroup(listButtonFunctionGroup);

            listButtonFunctionGroup.AddFunction("SelectAutomationCueControls", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueTriggerTime", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueInputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueOutputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueSceneNotes", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueAutoTransition", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            listButtonFunctionGroup.AddFunction("SelectAutomationCueGroup", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);

            var detailsButtonFunctionGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("DetailsButtons"));
            pageGroup.AddFunctionGroup(detailsButtonFunctionGroup);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueControls", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueTriggerTime", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueInputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueOutputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueSceneNotes", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueAutoTransition", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            detailsButtonFunctionGroup.AddFunction("SelectAutomationCueGroup", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, NetworkTypes.AssignerFunctionLocation.Screen);
            
            // Despite its name, this variable holds a FunctionGroup. It mirrors the control group
            // of the same id name.
            var detailsActionControlGroup = new FunctionGroup(captionInstance.ToFunctionGroupId("AutomationDetailsActionsControls"));
            pageGroup.AddFunctionGroup(detailsActionControlGroup);
            // Sits at the same position as the EventListDisplay control.
            detailsActionControlGroup.AddFunction("EventManagerList");

            var actionsGroupInput = new FunctionGroup(captionInstance.ToFunctionGroupId("AutomationDetailsActionsControls.Input"));
            detailsActionControlGroup.AddFunctionGroup(actionsGroupInput);
            // "Cue Navigator List" is added in both the Input and Output subgroups, at the
            // positions of their CueListDisplay controls.
            actionsGroupInput.AddFunction("EventManagerCueInputActions");
            actionsGroupInput.AddFunction("Cue Navigator List");


            var actionsGroupOutput = new FunctionGroup(captionInstance.ToFunctionGroupId("AutomationDetailsActionsControls.Output"));
            detailsActionControlGroup.AddFunctionGroup(actionsGroupOutput);
            actionsGroupOutput.AddFunction("EventManagerCueOutputActions");
            actionsGroupOutput.AddFunction("Cue Navigator List");

            #endregion
        }

        #endregion


        #region Selection Functions

        /// <summary>
        /// Runs CheckCommand and then ReduceView. Each creates its selection groups as locals and
        /// stores nothing in fields.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            CheckCommand();
            ReduceView();
        }

        /// <summary>
        /// Creates two selection groups: four view selections in one and two mode selections in the
        /// other. Scene View and Scene Mode both carry the labels "Scn" and "Scene", but they sit
        /// in separate groups.
        /// </summary>
        private void CheckCommand()
        {
            // The first group is built with true and the mode group with false, and both use
            // PerScreen storage. In each group only the first selection passes the trailing true.
            // Label arrays run from shortest to longest, for example "Scn", "Scene", "Scene View".
            var commandSelectionGroup = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.PerScreen, true);            commandSelectionGroup.AddSelectionFunction("SelectAutomationSceneView", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Scn", "Scene", "Scene View" }, true);
            commandSelectionGroup.AddSelectionFunction("SelectAutomationStoreFilter", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Str", "Store", "Store Filter" });
            commandSelectionGroup.AddSelectionFunction("SelectAutomationRecallFilter", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Rcl", "Recall", "Recall Filter" });
            commandSelectionGroup.AddSelectionFunction("SelectAutomationFadeTimers", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Fade", "Fade Timers" });

            // This group holds only SelectAutomationGlobalMode and SelectAutomationSceneMode.
            // Global is the entry that passes the trailing true.
            var commandSelectionGroupMode = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.PerScreen, false);
            commandSelectionGroupMode.AddSelectionFunction("SelectAutomationGlobalMode", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Glbl", "Global", "Global Mode" }, true);            commandSelectionGroupMode.AddSelectionFunction("SelectAutomationSceneMode", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Scn", "Scene", "Scene Mode" });
        }

        /// <summary>
        /// Creates one selection group for the seven cue detail views, built with false and
        /// PerScreen storage. Its names are the ones registered in both the ListButtons and
        /// DetailsButtons function groups.
        /// </summary>
        private void ReduceView()
        {
            var commandSelectionGroupReduceView = new NamedSwitchSelectionGroup(NamedSwitchSelectionGroup.FunctionStorageType.PerScreen, false);
            // Controls is the only entry here that passes the trailing true. The other six follow
            // the same order as the list button controls, each with two or three labels ordered
            // shortest to longest.
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueControls", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Ctls", "Controls" }, true);
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueTriggerTime", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Trg", "Trigger", "Trigger Time" });
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueInputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "In", "Inputs", "Input Actions" });
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueOutputActions", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Out", "Outputs", "Output Actions" });
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueSceneNotes", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Note", "Notes", "Scene Notes" });
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueAutoTransition", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Trns", "Transition", "Auto Transition" });
            commandSelectionGroupReduceView.AddSelectionFunction("SelectAutomationCueGroup", NetworkTypes.AssignerRegularity.NamedMandatory, 0, 0, new[] { "Grp", "Group" });
        }

        #endregion
    }
}
