/*
 * Builds the studio monitor assignment for four monitor controllers, with one control group and
 * one function group per monitor. The groups share their names and are told apart by the
 * MonitorControllerEvent regularity, with the monitor number 1 to 4 as index. BuildControlGroups
 * fills the control side through AllocateEditor, and BuildFunctionGroups fills the function side.
 * Each list has 24 fixed entries followed by 24 numbered sources added two at a time, 72 entries
 * in all. Both lists run in the same order, so a change on one side needs the matching change on
 * the other.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class StudioMonitorGroups : GroupBuilder
    {
        public StudioMonitorGroups()
        {

        }

        /// <summary>
        /// Builds four control groups, one per monitor. Each holds 24 fixed controls: five level
        /// controls, five selection controls, nine state controls and five numerical entry
        /// controls. These are followed by 48 numbered source controls.
        /// </summary>
        private void AllocateEditor()
        {
            // requires indices 1-4 (monitor 1-4)

            for (var monitor = 1; monitor <= 4; monitor++)
            {
                // The monitor number is passed as the regular index, so the four groups, all named
                // StudioMonitorControls, stay distinct.
                var controlGroup = new ControlGroup(new ControlGroupId("StudioMonitorControls", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor), AssignerControlLocation.Local)

                    // monitor controls

                    .AddControl("MonitorControls.GainCtrl")
                    .AddControl("MonitorControls.SoloCtrl")
                    .AddControl("MonitorControls.DimCtrl")
                    .AddControl("MonitorControls.TalkbackGainCtrl")
                    .AddControl("MonitorControls.TalkbackDimCtrl")

                    // selection monitor controls

                    .AddControl("SelectMonitorControls.GainCtrl")
                    .AddControl("SelectMonitorControls.SoloCtrl")
                    .AddControl("SelectMonitorControls.DimCtrl")
                    .AddControl("SelectMonitorControls.TalkbackGainCtrl")
                    .AddControl("SelectMonitorControls.TalkbackDimCtrl")

                    // monitor state controls (including enables)

                    .AddControl("MonitorControls.CutStateCtrl")
                    .AddControl("MonitorControls.TalkbackStateCtrl")
                    .AddControl("MonitorControls.DimStateCtrl")
                    .AddControl("MonitorControls.SoloStateCtrl")
                    .AddControl("MonitorControls.AutoSoloStateCtrl")
                    .AddControl("MonitorControls.SplitStateCtrl")
                    .AddControl("MonitorControls.AutoSplitStateCtrl")
                    .AddControl("MonitorControls.SoloSourceCtrl")
                    .AddControl("MonitorControls.MonitorSourceNumberCtrl")

                    // numerical entry controls

                    .AddControl("MonitorControls.GainNumericalEntryCtrl")
                    .AddControl("MonitorControls.SoloNumericalEntryCtrl")
                    .AddControl("MonitorControls.DimNumericalEntryCtrl")
                    .AddControl("MonitorControls.TalkbackGainNumericalEntryCtrl")
                    .AddControl("MonitorControls.TalkbackDimNumericalEntryCtrl");

                // range of numbered controls
                for (var inputNo = 0; inputNo < 24; inputNo++)
                {
                    // inputNo runs from 0 to 23 but the names are 1-based. inputNo 0 adds
                    // MonitorSource1Ctrl and then MonitorSourceNameLabel1Ctrl, and inputNo 23 adds
                    // the 24th pair, so source and label controls alternate.
                    controlGroup.AddControl($"MonitorControls.MonitorSource{inputNo + 1}Ctrl");
                    controlGroup.AddControl($"MonitorControls.MonitorSourceNameLabel{inputNo + 1}Ctrl");
                }
            }
        }

        /// <summary>
        /// Control groups are built only through AllocateEditor, which makes the groups for all
        /// four monitors in one call.
        /// </summary>
        protected override void BuildControlGroups()
        {
            AllocateEditor();
        }

        /// <summary>
        /// The group and every function in it use the same MonitorControllerEvent regularity and
        /// monitor index, so each function belongs to exactly one monitor.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // requires indices 1-4

            for (var monitor = 1; monitor <= 4; monitor++)
            {
                // The 24 fixed functions follow the control list slot by slot: five level
                // functions, then five NoFunctionId entries in the places of the
                // SelectMonitorControls controls, then nine state functions, then the same five
                // level functions again opposite the numerical entry controls. Removing a
                // NoFunctionId, or reordering here, shifts every later entry against the control
                // list.
                var functionGroup = new FunctionGroup("StudioMonitorFunctions", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorMonitorLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorSoloLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorDimLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorTalkbackLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorTalkbackDim", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)

                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)

                    .AddFunction("StudioMonitorCutState", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorTalkbackState", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorDimState", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorSoloState", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorAutoSolo", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorSplitStereo", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorAutoSplit", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorSoloSource", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorMonitorSourceSelect", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)

                    .AddFunction("StudioMonitorMonitorLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorSoloLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorDimLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorTalkbackLevel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor)
                    .AddFunction("StudioMonitorTalkbackDim", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor);

                // range of numbered functions
                for (var inputNo = 0; inputNo < 24; inputNo++)
                {
                    // Source select functions carry the input number in the name, 1 to 24, in the
                    // same place as MonitorSource{n}Ctrl in the control list.
                    functionGroup.AddFunction($"StudioMonitorMonitorSourceSelect.{inputNo + 1}", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor);
                    // The name label function keeps one name for all 24 inputs and tells them
                    // apart by a zero-based variant. The label for source 1 has variant 0, and the
                    // label for source 24 has variant 23.
                    functionGroup.AddFunction($"StudioMonitorMonitorSourceNameLabel", regularity: AssignerRegularity.MonitorControllerEvent, regular: monitor, variant: inputNo);
                }
            }
        }
    }
}
