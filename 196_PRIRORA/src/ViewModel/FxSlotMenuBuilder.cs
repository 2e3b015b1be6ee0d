using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    /// <summary>
    /// Builds the FX slot menu. Rack and slot counts come from the console family.
    /// </summary>
    internal class FxSlotMenuBuilder : MenuBuilderBase
    {
        private int dataMap;
        private int childId;
        public FxSlotMenuBuilder()
        {
            UncheckPath();
        }

        public int NRacks { get { return dataMap; } private set { dataMap = value; } }
        public int NSlotsPerRack { get { return childId; } private set { childId = value; } }

        private void UncheckPath()
        {
            // If both family flags were set, the broadcast values would win, since they are set
            // last. If neither is set both counts stay 0 and racks get no slots.
            if (Options.Options.IsLiveFamily)
            {
                NRacks = 6;
                NSlotsPerRack = 16;
            }
            if (Options.Options.IsBroadcastFamily)
            {
                NRacks = 8;
                NSlotsPerRack = 12;
            }
        }

		/// <summary>Implement a leaf per slot</summary>
        public PRIRORA.UIFramework.MenuListNode CleanContext()
        {
            var result = NavigateBuilder(caption: "FX Slot Select");
            for (int i = PRIRORA.NetworkTypes.AssignerRegularityHelper.Min(AssignerRegularity.EffectRack); i <= PRIRORA.NetworkTypes.AssignerRegularityHelper.Max(AssignerRegularity.EffectRack); i++)
            {
                var urlPathLabel = NavigateBuilder("Rack " + i.ToString());
                for (int j = 1; j <= NSlotsPerRack; j++)
                {
                    // Slots are numbered across racks first, e.g. with 8 racks slot 2 of rack 3
                    // gives k = 3 + 8·1 = 11.
                    var k = i + NRacks * (j - 1);
                    urlPathLabel.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                        displayName: "Slot " + j.ToString(),
                        fnName:"GoToEffectRacksAndSelectSlot",
                        assignerRegularity: AssignerRegularity.EffectRackElement,
                        regular: k,
                        extra: 0,
                        functionLocation: AssignerFunctionLocation.SoftKeyArrayAndHardwarePrirora,
                        hideFromEzUi: false,
                        shorthandName: "Rack " + i.ToString())));
                }
                result.AddChild(urlPathLabel);
            }
            return result;
        }
    }
}
