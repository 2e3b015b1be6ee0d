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
        /// point holds the blank bus details ("BusDetailsBlank", idCollection slots, one group at the bay parameter
        /// section, where the section selections look it up) and its "FilterTypePicker" point the path's blank filter
        /// type picker ("FilterTypePickerFunctions.Blank", rootLog slots), until the section and EQ page selections swap
        /// theirs in. Each path's input details ("InputDetailsFunctions") hold its A input
        /// pages at the "ReassignMatrixSwap" and "StereoFuncsSwap" points (namesPosition slots each), which the input B
        /// swappers change over.
        /// </summary>
        private void DeleteControl()
        {
            nodeInitialized = new FunctionGroup(new FunctionGroupSpecifier(AssignerRegularity.BayParamSection).ToFunctionGroupId("BusDetailsBlank")).AddFunctionGroup(GetNoFunctionGroup(idCollection));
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
                    .AddFunctionGroup(nodeInitialized, "BusDetails")
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("FilterTypePickerFunctions.Blank")).AddFunctionGroup(uriToken), "FilterTypePicker");

                new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions"))
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions.SwitchableReassignMatrixFuncs A")).AddFunctionGroup(managerCount), "ReassignMatrixSwap")
                    .AddFunctionGroup(new FunctionGroup(path.ToFunctionGroupId("InputDetailsFunctions.SwitchableInputFuncs A")).AddFunctionGroup(previousHandler), "StereoFuncsSwap");
            }

            BuildFullEQFunctions();
        }

        /// <summary>
        /// Each EQ path's full EQ functions ("BayFullEQFunctions"), whose "EQLabelFunctions" point holds the labels of
        /// the EQ page selected in the bay ("BayFullEQLabelFunctions." + page; the HPF's until a selection swaps another
        /// in): the frequency, gain and Q displays, then their switches, in the order of 033's band value labels, on the
        /// functions the page's bay parameter items set (a filter has only its frequency). Each page's filter type
        /// picker ("FilterTypePickerFunctions." + page, rootLog slots) holds no function: no page sets a filter type.
        /// </summary>
        private void BuildFullEQFunctions()
        {
            string[] pages = { "HPF", "LPF", "1", "2", "3", "4" };
            foreach (FunctionGroupSpecifier path in PathRegularityConfig.AllLayerablePathRegularities.Where(PathRegularityConfig.HasEQ).SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                FunctionGroup fullEQ = new FunctionGroup(path.ToFunctionGroupId("BayFullEQFunctions"));
                for (int page = 0; page < pages.Length; page++)
                {
                    // As in the bay parameter pages: FilterFreq at 1 (HPF) or 2 (LPF), a band's EQFreq, EQGain and EQQ
                    // at its number.
                    string[] names = page < 2 ? new[] { "FilterFreq", null, null } : new[] { "EQFreq", "EQGain", "EQQ" };
                    FunctionGroup labels = new FunctionGroup(path.ToFunctionGroupId("BayFullEQLabelFunctions." + pages[page]));
                    foreach (string name in names.Concat(names))
                    {
                        labels.AddFunction(name == null ? NoFunctionId : new NetworkFunctionId(name, path.Regularity, path.Regular, page < 2 ? page + 1 : page - 1, AssignerFunctionLocation.Path));
                    }

                    if (page == 0)
                    {
                        fullEQ.AddFunctionGroup(labels, "EQLabelFunctions");
                    }

                    new FunctionGroup(path.ToFunctionGroupId("FilterTypePickerFunctions." + pages[page])).AddFunctionGroup(uriToken);
                }
            }
        }
    }
}
