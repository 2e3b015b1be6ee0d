using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    // Members of FxFunctionPanelFunctionsGroups that its other files call and no file of the first commit holds.
    public partial class FxFunctionPanelFunctionsGroups
    {
        /// <summary>
        /// The FX slots' detail functions: for each effect slot a "BayFPFunctions.FX" group (EffectSlot, slot), the
        /// bay's detail functions when the slot is followed, holding the blank section at its "FXSection" swap
        /// point until the slot's effect swapper (CreateEffectSlotSwappers) swaps in the section of the effect loaded.
        /// </summary>
        private void UnregisterAction()
        {
            foreach (FunctionGroupSpecifier slot in GetFunctionGroupSpecifiers(AssignerRegularity.EffectSlot))
            {
                new FunctionGroup(slot.ToFunctionGroupId("BayFPFunctions.FX"))
                    .AddFunctionGroup(BayBlankFPSectionFunctionGroup.Id, "FXSection");
            }
        }
    }
}
