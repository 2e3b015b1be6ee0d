/*
 * Turns the meter bridge bay view models into a MeterBridgeConfiguration. Each bay becomes a
 * BayConfig holding its usable slots, its focus source and a bay number, and the bays keep the
 * order in which the input enumerates them. Path slots become PathMeterSlotConfig entries, Fx
 * slots become FxSlotConfig entries, and any other slot type is left out.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;
using PRIRORA.UtilsLib;

namespace SetupMenu.ViewModels.Broadcast
{
    internal static class MeterBridgeConfigurationBuilder
    {
        /// <summary>
        /// Create a MeterBridgeConfiguration object out of the objects in the
        /// MeterBridgeConfigViewModel.
        /// </summary>
        public static MeterBridgeConfiguration CreateMeterBridgeConfiguration(IEnumerable<MeterBridgeConfigBayViewModel> bays)
        {
            PriroraAssert.Assert(bays != null);
            // The input is enumerated once into an array, so its length sizes bayConfigs and its
            // index gives the bay number.
            MeterBridgeConfigBayViewModel[] bayArray = bays.ToArray();
            BayConfig[] bayConfigs = new BayConfig[bayArray.Length];
            for (int i = 0; i < bayArray.Length; ++i)
            {
                MeterBridgeConfigBayViewModel bayVm = bayArray[i];
                // Bay numbers are one-based: the first bay (i = 0) is bay 1, and the third bay is
                // bay 3.
                int bayNumber = i + 1;
                List<SlotConfig> slots = new List<SlotConfig>();
                for (int j = 0; j < bayVm.MeterSlotViewModels.Count; ++j)
                {
                    switch (bayVm.MeterSlotViewModels[j].CurrentSlotType)
                    {
                        case MeterSlotType.Path:
                            {
                                if (bayVm.MeterSlotViewModels[j].PathVm.Regularity == PRIRORA.NetworkTypes.AssignerRegularity.UnknownAssignerRegularity)
                                {
                                    // Inside the switch, continue moves on to the next slot of the
                                    // for loop, so a path slot whose source regularity is unknown
                                    // is left out of the bay instead of being saved with no
                                    // source.
                                    continue;
                                }
                                slots.Add(new PathMeterSlotConfig
                                {
                                    Column = bayVm.MeterSlotViewModels[j].Column,
                                    ColumnSpan = bayVm.MeterSlotViewModels[j].ColumnSpan,
                                    Row = bayVm.MeterSlotViewModels[j].Row,
                                    RowSpan = bayVm.MeterSlotViewModels[j].RowSpan,
                                    SourceRegular = bayVm.MeterSlotViewModels[j].PathVm.Regular,
                                    SourceRegularity = bayVm.MeterSlotViewModels[j].PathVm.Regularity
                                });
                                break;
                            }
                        case MeterSlotType.Fx:
                            {
                                // Fx slots carry only their grid position and span plus the rack
                                // slot they show, and no regularity check is made for them.
                                slots.Add(new FxSlotConfig
                                {
                                    Column = bayVm.MeterSlotViewModels[j].Column,
                                    ColumnSpan = bayVm.MeterSlotViewModels[j].ColumnSpan,
                                    Row = bayVm.MeterSlotViewModels[j].Row,
                                    RowSpan = bayVm.MeterSlotViewModels[j].RowSpan,
                                    RackSlot = bayVm.MeterSlotViewModels[j].FxVm.RackSlot
                                });
                                break;
                            }
                        default:
                            {
                                // Slot types other than Path and Fx add no entry to the bay.
                                continue;
                            }
                    }
                }
                // The focus source comes from the focus slot's path view model and does not depend
                // on the slots collected above.
                bayConfigs[i] = new BayConfig(slots.ToArray(), bayVm.FocusSlotViewModel.PathVm.Regularity, bayVm.FocusSlotViewModel.PathVm.Regular, bayNumber);
                if (!bayConfigs.Any()) return null;
            }
            return new MeterBridgeConfiguration(bayConfigs);
        }
    }
}
