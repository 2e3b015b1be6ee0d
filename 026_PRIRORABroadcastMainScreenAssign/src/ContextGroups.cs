/*
 * Builds the context-area assigner groups: shared context label controls, a front-panel legend
 * nested four control groups deep, and the function groups that go with them. The innermost legend
 * group's controls and the FPFunctions group both take their ids from one
 * FunctionPanelLabelAdaptor created with the "Control.Context." prefix. Because BuildControlGroups
 * and BuildFunctionGroups both read that adaptor and only BuildHelperFunctions creates it, the
 * helper step has to run before either of them.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Shared;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class ContextGroups : GroupBuilder
    {
        /// <summary>
        /// Supplies matching control ids and function ids for one front-panel label block; it is
        /// null until ClearNetwork assigns it.
        /// </summary>
        private FunctionPanelLabelAdaptor messageAvailable;

        protected override void BuildControlGroups()
        {
            HideAssistant();
            ListBuilder();
        }

        protected override void BuildFunctionGroups()
        {
            ToggleBookmark();
            ExtractMenuItem();
        }

        protected override void BuildHelperFunctions()
        {
            ClearNetwork();
        }

        private void HideAssistant()
        {
            new ControlGroup("ContextLabels", AssignerRegularity.Shared, 1)
                .AddControl("ChannelType")
                .AddControl("ChannelNo")
            ;
        }

        private void ListBuilder()
        {
            // Each new group is added to the one before it, giving the chain PerSurface, Section,
            // Page and Swap; all four use PerControlSection, and only the innermost Swap group
            // holds controls.
            var contextLegendFpPerSurface = new ControlGroup("ContextLegendFP.PerSurface", AssignerRegularity.PerControlSection);
            var contextLegendFpSection = new ControlGroup("ContextLegendFPSection", AssignerRegularity.PerControlSection);
            contextLegendFpPerSurface.AddControlGroup(contextLegendFpSection);
            var contextLegendFpPage = new ControlGroup("ContextLegendFPPage", AssignerRegularity.PerControlSection);
            contextLegendFpSection.AddControlGroup(contextLegendFpPage);
            var contextLegendFpSwap = new ControlGroup("ContextLegendFPSwap", AssignerRegularity.PerControlSection);
            contextLegendFpPage.AddControlGroup(contextLegendFpSwap);
            // Ten adaptor control ids, in title, top-left, encoder, bottom-left and bottom-right
            // order; the encoder appears three times, for turn, press and label.
            contextLegendFpSwap
                .AddControl(messageAvailable.TitleControlId)
                .AddControl(messageAvailable.TopLeftSwitchControlId)
                .AddControl(messageAvailable.TopLeftLabelControlId)
                .AddControl(messageAvailable.EncoderControlId)
                .AddControl(messageAvailable.EncoderPressControlId)
                .AddControl(messageAvailable.EncoderLabelControlId)
                .AddControl(messageAvailable.BottomLeftSwitchControlId)
                .AddControl(messageAvailable.BottomLeftLabelControlId)
                .AddControl(messageAvailable.BottomRightSwitchControlId)
                .AddControl(messageAvailable.BottomRightLabelControlId)
            ;

            // A separate Shared legend group whose eleven controls are named by literal strings
            // rather than taken from the adaptor, so renaming them here does not follow changes to
            // the adaptor's prefix.
            new ControlGroup("ContextLegendFP", AssignerRegularity.Shared, 1)
                .AddControl("ContextLegendFP.FunctionName")
                .AddControl("ContextLegendFP.TopLed")
                .AddControl("ContextLegendFP.TopLabel")
                .AddControl("ContextLegendFP.KnobLed")
                .AddControl("ContextLegendFP.FunctionSwitch")
                .AddControl("ContextLegendFP.FunctionPress")
                .AddControl("ContextLegendFP.KnobLabel")
                .AddControl("ContextLegendFP.LeftLed")
                .AddControl("ContextLegendFP.LeftLabel")
                .AddControl("ContextLegendFP.RightLed")
                .AddControl("ContextLegendFP.RightLabel");
        }

        private void ToggleBookmark()
        {
            // Both label functions are added by name and placed on the front panel, one for the
            // short and one for the long path format.
            new FunctionGroup("SelectedPathLabelsFunctions", AssignerRegularity.PerControlSection)
                .AddFunction("MasterSelectedPathShortFormatRegularity", functionLocation: AssignerFunctionLocation.FrontPanel)
                .AddFunction("MasterSelectedPathLongFormatRegular", functionLocation: AssignerFunctionLocation.FrontPanel);

            // The NoFunctionId entry gives this group two entries, the same count as the group
            // above.
            new FunctionGroup("MatrixSelectedCrosspointLabelsFunctions", AssignerRegularity.PerControlSection)
                .AddFunction("MatrixSelectedOutputFormat2", AssignerRegularity.PerControlSection, 0, 0, functionLocation: AssignerFunctionLocation.FrontPanel)
                .AddFunction(NoFunctionId);
        }

        private void ExtractMenuItem()
        {
            // Lists the adaptor's function ids in the same order as the Swap controls, with
            // EncoderTouchFunctionId added after the encoder press; the Swap control group has no
            // control for it, so this group holds eleven entries against ten controls.
            new FunctionGroup("FPFunctions", AssignerRegularity.PerControlSection)
                .AddFunction(messageAvailable.TitleFunctionId)
                .AddFunction(messageAvailable.TopLeftSwitchFunctionId)
                .AddFunction(messageAvailable.TopLeftLabelFunctionId)
                .AddFunction(messageAvailable.EncoderFunctionId)
                .AddFunction(messageAvailable.EncoderPressFunctionId)
                .AddFunction(messageAvailable.EncoderTouchFunctionId)
                .AddFunction(messageAvailable.EncoderLabelFunctionId)
                .AddFunction(messageAvailable.BottomLeftSwitchFunctionId)
                .AddFunction(messageAvailable.BottomLeftLabelFunctionId)
                .AddFunction(messageAvailable.BottomRightSwitchFunctionId)
                .AddFunction(messageAvailable.BottomRightLabelFunctionId)
            ;
        }

        private void ClearNetwork()
        {
            // Created with the "Control.Context." prefix and PerControlSection regularity; every
            // control and function id used from messageAvailable above comes from this one
            // instance.
            messageAvailable = new FunctionPanelLabelAdaptor("Control.Context.", AssignerRegularity.PerControlSection);
        }
    }
}
