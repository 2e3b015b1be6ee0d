using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    // Members of BayGroups that its other files call and no file of the first commit holds: the path bay's control
    // groups (one per channel view) and function groups (one per path).
    public partial class BayGroups
    {
        /// <summary>
        /// The path bay's controls on a channel view: the bay's function panel (title, switches, encoder and their
        /// labels) through a function panel adaptor of the view ("PathBay." + location + "."), kept by the view's
        /// location, in the group the front panel assigns to the selected path's bay functions ("PathBayControls" +
        /// location).
        /// </summary>
        private void DeployClient(AssignerControlLocation location)
        {
            FunctionPanelLabelAdaptor adaptor = new FunctionPanelLabelAdaptor("PathBay." + location + ".", ControlsRegularity, ControlsRegular);
            urlList[(int)location] = adaptor;

            new ControlGroup(BatchBuildPane(PathBayControlGroupName + location), location)
                .AddControl(adaptor.TitleControlId)
                .AddControl(adaptor.TopLeftSwitchControlId)
                .AddControl(adaptor.TopLeftLabelControlId)
                .AddControl(adaptor.EncoderControlId)
                .AddControl(adaptor.EncoderPressControlId)
                .AddControl(adaptor.EncoderLabelControlId)
                .AddControl(adaptor.BottomLeftSwitchControlId)
                .AddControl(adaptor.BottomLeftLabelControlId)
                .AddControl(adaptor.BottomRightSwitchControlId)
                .AddControl(adaptor.BottomRightLabelControlId);
        }

        /// <summary>
        /// Each path's bay functions ("PathBayFunctions"), in the order of the bay's controls: the path's label, the
        /// bay's path lock switch and its legend, and no function for the encoder and bottom switches. Its "BusDetails"
        /// point holds the path's blank bus details ("BusDetailsBlank", idCollection slots) and its "FilterTypePicker"
        /// point the blank filter type picker ("FilterTypePickerFunctions.Blank", rootLog slots), until the section and
        /// EQ page selections swap theirs in. Each path's input details ("InputDetailsFunctions") hold its A input
        /// pages at the "ReassignMatrixSwap" and "StereoFuncsSwap" points (namesPosition slots each), which the input B
        /// swappers change over.
        /// </summary>
        private void DeleteControl()
        {
            nodeInitialized = GetNoFunctionGroup(idCollection);
            uriToken = GetNoFunctionGroup(rootLog);
            managerCount = GetNoFunctionGroup(namesPosition);
            previousHandler = managerCount;
            FunctionId lockLegend = CommonFunctionStore.GetLegendFunctionId(fontPosition.Name, fontPosition.Regularity, fontPosition.Regular, fontPosition.Index, AssignerFunctionLocation.Internal);

            foreach (FunctionGroupSpecifier path in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                new FunctionGroup(path.ToFunctionGroupId(PathBayFunctionGroupName))
                    .AddFunction("PathLabel")
                    .AddFunction(fontPosition)
                    .AddFunction(lockLegend)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunction(NoFunctionId)
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("BusDetailsBlank")).AddFunctionGroup(nodeInitialized), "BusDetails")
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("FilterTypePickerFunctions.Blank")).AddFunctionGroup(uriToken), "FilterTypePicker");

                new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions"))
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions.SwitchableReassignMatrixFuncs A")).AddFunctionGroup(managerCount), "ReassignMatrixSwap")
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions.SwitchableInputFuncs A")).AddFunctionGroup(previousHandler), "StereoFuncsSwap");
            }
        }
    }
}
