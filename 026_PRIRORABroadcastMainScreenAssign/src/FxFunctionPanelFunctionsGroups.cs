/*
 * Overrides four build hooks of the base group builder: control groups are left empty, function
 * groups run the base build and then UnregisterAction, helper functions register a first-use rack
 * callback, and selection functions create effect slot swappers.
 */
using PRIRORA.FrontPanel.Shared;
using static PRIRORA.GraphicsAssignerLib.EffectFunctionGroup;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class FxFunctionPanelFunctionsGroups : DetailsFPFunctionsGroupBuilder
    {
        private static readonly AssignerGroups.FunctionGroup dataCount = AssignerGroups.GroupBuilder.GetNoFunctionGroup(PRIRORA.UIConfig.UISizes.FunctionPanelGroupSize);
        
        /// <summary>
        /// Empty override, so the base implementation of this hook is not run.
        /// </summary>
        protected override void BuildControlGroups()
        {
        }

        protected override void BuildFunctionGroups()
        {
            base.BuildFunctionGroups();
            // Called only after the base function-group build has finished.
            UnregisterAction();
        }

        protected override void BuildHelperFunctions()
        {
            RackObjectBuilder.RegisterCallbackWhenRackObjectUsedForFirstTime(OnInsertRackObjectBuilt);
        }

        protected override void BuildSelectionFunctions()
        {
            CreateEffectSlotSwappers();
        }
    }
}
