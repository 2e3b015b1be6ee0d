/*
 * Builds an "FX Slot Select" menu with one sub-menu per tempo rack, each listing slot keys that go
 * to an effect block. Rack and slot counts are set from the product family at construction.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    class PartitionTokenRegistryStream : DriveLayoutRegistryStream
    {
        private int keywordsSet;
        private int fontToken;

        public PartitionTokenRegistryStream()
        {
            DisableDeployment();
        }

        public int NRacks
        {
            get { return keywordsSet; }
            private set { keywordsSet = value; }
        }

        public int NSlotsPerRack
        {
            get { return fontToken; }
            private set { fontToken = value; }
        }

        /// <summary>
        /// If neither family flag is set both counts stay 0 and racks get no slot keys; if both are
        /// set the broadcast values win because they are assigned last.
        /// </summary>
        private void DisableDeployment()
        {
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

        public MenuListNode ToggleQueue()
        {
            MenuListNode duplicatePath = HideVector("FX Slot Select");

            // Rows run over the tempo-rack regulars, not over NRacks.
            for (int row = AssignerRegularityHelper.Min(AssignerRegularity.TempoRack); row <= AssignerRegularityHelper.Max(AssignerRegularity.TempoRack); row++)
            {
                MenuListNode decodeCall = HideVector($"Rack {row}");

                for (int column = 1; column <= NSlotsPerRack; column++)
                {
                    // Effect blocks are numbered slot by slot across racks: with NRacks 6, rack 2
                    // slot 3 gives 2 + 6 * 2 = 14.
                    int chd = row + NRacks * (column - 1);
                    decodeCall.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem($"Slot {column}", "GoToEffectRacksAndSelectSlot", AssignerRegularity.EffectBlock, chd, 0, AssignerFunctionLocation.CallPath, false, $"Rack {row}")));
                }

                duplicatePath.AddChild(decodeCall);
            }

            return duplicatePath;
        }
    }
}
