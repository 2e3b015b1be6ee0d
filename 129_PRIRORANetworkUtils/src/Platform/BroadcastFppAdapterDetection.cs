/*
 * Chooses which physical network adapter fills each NetAdapterId role on this platform, and
 * reports the wiring order of a given adapter. Detection runs through the DetectionActions
 * delegates set in the constructor, and each of them calls DetectionAction. That method tries the
 * ComExpress board lookup first. It then falls back to a WMI hardware-description match for the
 * two OCP ids, or to picking by index from a set of four adapters sharing a card PnP ID for the
 * rest. IdentifyAdapterPcbOrder works the other way, turning a PnP ID, bus number or hardware name
 * back into a NetAdapterId and its order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class BroadcastFppAdapterDetection : BroadcastAdapterDetection
    {
        /// <summary>
        /// The two card PnP IDs differ only in their last field, and both are matched with
        /// StartsWith, so any longer PnP string beginning with either one counts as that card.
        /// </summary>
        private const string StarTechSPEX42PnpId = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string StarTechSPEX43PnpId = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";

        //Starting from the second, as ID#0 is always the LAN.
        private static readonly Dictionary<NetAdapterId, int> s_starTechIdToPciDevIndexDictionary =
            new()
            {
                {NetAdapterId.DantePrimary, 1},
                {NetAdapterId.DanteSecondary, 2},
                {NetAdapterId.Lan, 0},
                {NetAdapterId.StudioIntegration, 3}
            };

        /// <summary>
        /// Reverse lookup used only by IdentifyAdapterPcbOrder: a card adapter's reported bus
        /// number (6 to 9) selects its NetAdapterId, and each value is distinct so Single finds at
        /// most one match.
        /// </summary>
        private static readonly Dictionary<NetAdapterId, int> s_starTechIdToPciNumberDictionary =
            new()
            {
                {NetAdapterId.DantePrimary, 7},
                {NetAdapterId.DanteSecondary, 8},
                {NetAdapterId.Lan, 6},
                {NetAdapterId.StudioIntegration, 9}
            };

        /// <summary>
        /// Maps the two OCP ids to the exact WMI hardware description each must report; matching is
        /// ordinal and case-sensitive both in detection and in IdentifyAdapterPcbOrder.
        /// </summary>
        private static readonly Dictionary<NetAdapterId, string> s_dfiIdToWmiDevDescriptionDictionary =
            new()
            {
                {NetAdapterId.OcpPrimary, "Intel(R) Ethernet Connection I217-LM"},
                {NetAdapterId.OcpSecondary, "Intel(R) I210 Gigabit Network Connection"}
            };

        /// <summary>
        /// Gives every NetAdapterId a PCB order from 1 to 6, so the 0 that IdentifyAdapterPcbOrder
        /// returns for an unplaced adapter never collides with a real slot.
        /// </summary>
        private static readonly Dictionary<NetAdapterId, int> s_netAdapterIdWiringDefaultOrder = new()
        {
            {NetAdapterId.OcpPrimary, 1},
            {NetAdapterId.OcpSecondary, 2},
            {NetAdapterId.DantePrimary, 3},
            {NetAdapterId.DanteSecondary, 4},
            {NetAdapterId.Lan, 5},
            {NetAdapterId.StudioIntegration, 6}
        };

        public BroadcastFppAdapterDetection()
        {
            // One delegate per NetAdapterId; each receives the candidate adapter identifiers and
            // returns the chosen one or string.Empty.
            DetectionActions = new Dictionary<NetAdapterId, Func<List<string>, string>>
            {
                {NetAdapterId.OcpPrimary, DetectOcpPrimary},
                {NetAdapterId.OcpSecondary, DetectOcpSecondary},
                {NetAdapterId.DantePrimary, DetectDantePrimary},
                {NetAdapterId.DanteSecondary, DetectDanteSecondary},
                {NetAdapterId.Lan, DetectLan},
                {NetAdapterId.StudioIntegration, DetectStudioIntegration}
            };
        }

        /// <summary>
        /// A new dictionary is built on every access, so a caller that changes it does not affect
        /// later reads. StudioIntegration is bus 0 in both variants, while every other id sits one
        /// bus higher here than in the no-GPU table (Lan 2 versus 1).
        /// </summary>
        public override Dictionary<NetAdapterId, int> ComExpressIdToPciBusNumDictionaryWithGpu => new()
        {
            {NetAdapterId.OcpPrimary, 3},
            {NetAdapterId.OcpSecondary, 4},
            {NetAdapterId.DantePrimary, 5},
            {NetAdapterId.DanteSecondary, 6},
            {NetAdapterId.Lan, 2},
            {NetAdapterId.StudioIntegration, 0}
        };

        public override Dictionary<NetAdapterId, int> ComExpressIdToPciBusNumDictionaryNoGpu => new()
        {
            {NetAdapterId.OcpPrimary, 2},
            {NetAdapterId.OcpSecondary, 3},
            {NetAdapterId.DantePrimary, 4},
            {NetAdapterId.DanteSecondary, 5},
            {NetAdapterId.Lan, 1},
            {NetAdapterId.StudioIntegration, 0}
        };

        /// <summary>
        /// Every id except StudioIntegration has the same PnP ID constant, so the PnP ID alone
        /// cannot tell those five apart; bus numbers do that.
        /// </summary>
        public override Dictionary<NetAdapterId, string> ComExpressIdToPnpDeviceIdDictionary => new()
        {
            {NetAdapterId.OcpPrimary, ComExpressIntelI210PnpId},
            {NetAdapterId.OcpSecondary, ComExpressIntelI210PnpId},
            {NetAdapterId.DantePrimary, ComExpressIntelI210PnpId},
            {NetAdapterId.DanteSecondary, ComExpressIntelI210PnpId},
            {NetAdapterId.Lan, ComExpressIntelI210PnpId},
            {NetAdapterId.StudioIntegration, ComExpressIntelI219LmPnpId}
        };

        /// <summary>
        /// The six Detect* wrappers only bind their NetAdapterId so they fit the
        /// Func&lt;List&lt;string&gt;, string&gt; shape stored in DetectionActions.
        /// </summary>
        private string DetectLan(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.Lan);
        }

        private string DetectOcpPrimary(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.OcpPrimary);
        }

        private string DetectOcpSecondary(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.OcpSecondary);
        }

        private string DetectDantePrimary(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.DantePrimary);
        }

        private string DetectDanteSecondary(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.DanteSecondary);
        }

        private string DetectStudioIntegration(List<string> availableAdaptersUniqueIdentifiers)
        {
            return DetectionAction(availableAdaptersUniqueIdentifiers, NetAdapterId.StudioIntegration);
        }

        /// <summary>
        /// Branches are tried in order, the first match wins, and no match leaves 0. Example: a PnP
        /// string beginning with StarTechSPEX43PnpId on bus 8 maps through
        /// s_starTechIdToPciNumberDictionary to DanteSecondary and returns 4.
        /// </summary>
        public override int IdentifyAdapterPcbOrder(string hardwareName, string pnpIdString)
        {
            int pcbOrder = 0;

            //Modify the pnpDeviceString to match the ones used on FPP units 
            pnpIdString = pnpIdString.Replace(@"PCI\", string.Empty);

            //Determine PCIe bus number and pnp ids
            if (pnpIdString.StartsWith(ComExpressIntelI210PnpId) ||
                pnpIdString.StartsWith(ComExpressIntelI219LmPnpId))
            {
                // The bus number picks the NetAdapterId from whichever table
                // GetComExpressIdToPciBusNumDictionary returns. Bus 5 is DantePrimary (order 3) in
                // the GPU table but DanteSecondary (order 4) in the no-GPU table. Single throws
                // InvalidOperationException if the bus is not in that table.
                var pciBusNumber = GetPciBusNumberForAdapterMob(pnpIdString);
                var adapterMatchingPciBusNumber =
                    GetComExpressIdToPciBusNumDictionary().Single(item => item.Value == pciBusNumber).Key;
                pcbOrder = s_netAdapterIdWiringDefaultOrder[adapterMatchingPciBusNumber];
            }
            else if (s_dfiIdToWmiDevDescriptionDictionary.Values.Any(item => string.Equals(item, hardwareName)))
            {
                // Single cannot fail here, because the preceding Any proves a match exists and the
                // two descriptions are distinct.
                var adapterMatchingHardwareName =
                    s_dfiIdToWmiDevDescriptionDictionary.Single(item => item.Value == hardwareName).Key;

                pcbOrder = s_netAdapterIdWiringDefaultOrder[adapterMatchingHardwareName];
            }

            //Star tech card needs to manually reassign the pcbOrder as the pci id returned by
            //"mikrotik" driven network adapters is not matching the register one 
            else if (pnpIdString.StartsWith(StarTechSPEX42PnpId) || pnpIdString.StartsWith(StarTechSPEX43PnpId))
            {
                // Unlike a miss on every branch, which returns 0, a bus number outside 6 to 9
                // makes Single throw InvalidOperationException.
                var adapterPciBusNumber = GetPciBusNumberForAdapterMob(pnpIdString);
                var adapterMatchingPciBusId = s_starTechIdToPciNumberDictionary
                    .Single(item => item.Value == adapterPciBusNumber)
                    .Key;

                pcbOrder = s_netAdapterIdWiringDefaultOrder[adapterMatchingPciBusId];
            }

            return pcbOrder;
        }

        /// <summary>
        /// Fetch information about the hardware attached with network interfaces
        /// </summary>
        private string DetectionAction(List<string> availableAdaptersUniqueIdentifiers, NetAdapterId id)
        {
            // The ComExpress board is tried first for every id; the switch below runs only when
            // that lookup fails, and it overwrites whatever was left in adapter.
            if (!DetectComExpressBoardAdapterWithId(availableAdaptersUniqueIdentifiers, id, out var adapter))
            {
                // OCP ids fall back to a WMI description match, the four remaining ids fall back
                // to the card's indexed adapters, and any other value throws.
                adapter = id switch
                {
                    //From DFI board
                    NetAdapterId.OcpPrimary => DetectDfiBoardOcpAdapterWithId(availableAdaptersUniqueIdentifiers, id),
                    NetAdapterId.OcpSecondary => DetectDfiBoardOcpAdapterWithId(availableAdaptersUniqueIdentifiers, id),
                    // From StarTech Card
                    NetAdapterId.DantePrimary => DetectStarTechPCIeCardAdapterWithId(availableAdaptersUniqueIdentifiers,
                        id),
                    NetAdapterId.DanteSecondary => DetectStarTechPCIeCardAdapterWithId(availableAdaptersUniqueIdentifiers,
                        id),
                    NetAdapterId.Lan => DetectStarTechPCIeCardAdapterWithId(availableAdaptersUniqueIdentifiers, id),
                    NetAdapterId.StudioIntegration =>
                        DetectStarTechPCIeCardAdapterWithId(availableAdaptersUniqueIdentifiers, id),
                    _ => throw new ArgumentOutOfRangeException(nameof(id), id, null)
                };
            }

            // An empty result is logged as an error but is still returned, so callers must check
            // for string.Empty themselves.
            s_trace.TraceEvent(string.IsNullOrEmpty(adapter) ? TraceEventType.Error : TraceEventType.Information,
                0,
                $"{nameof(BroadcastFppAdapterDetection)}: {id} adapter detection. " +
                $"{(string.IsNullOrEmpty(adapter) ? "Unable to find suitable adapter" : $"Identified valid adapter {adapter}")}");

            return adapter;
        }


        /// <summary>
        /// Returns the first candidate, in list order, whose adapter config has a HardwareName
        /// exactly equal to the id's description. Candidates without a config are skipped, and ids
        /// outside the OCP table yield string.Empty.
        /// </summary>
        private string DetectDfiBoardOcpAdapterWithId(List<string> availableAdaptersId, NetAdapterId id)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                string.Format("DetectDfiBoardOcpAdapterWithId: detection for {0}", id));

            if (s_dfiIdToWmiDevDescriptionDictionary.TryGetValue(id, out var dfiBoardId))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "DetectDfiBoardOcpAdapterWithId: description is " + dfiBoardId);

                foreach (var adapterId in availableAdaptersId)
                {
                    var config = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterId);

                    if (config != null)
                    {
                        var hardwareName = config.HardwareName;

                        if (!string.IsNullOrWhiteSpace(hardwareName) && dfiBoardId.Equals(hardwareName))
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0,
                                "DetectDfiBoardOcpAdapterWithId: found and returning " + adapterId);

                            return adapterId;
                        }
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    string.Format("DetectDfiBoardOcpAdapterWithId: bad id {0}", id));
            }

            return string.Empty;
        }

        /// <summary>
        /// s_starTechIdToPciDevIndexDictionary (Lan 0, DantePrimary 1, DanteSecondary 2,
        /// StudioIntegration 3) gives the position to take from the array of adapters found with
        /// one card PnP ID.
        /// </summary>
        private string DetectStarTechPCIeCardAdapterWithId(List<string> availableAdaptersId, NetAdapterId id)
        {
            var retVal = string.Empty;

            if (s_starTechIdToPciDevIndexDictionary.TryGetValue(id, out var index))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    string.Format("DetectStarTechPCIeCardAdapterWithId: detection for {0}", id));

                var spex42Adapter = GetIndexedAdaptersWithPnpId(availableAdaptersId, StarTechSPEX42PnpId);
                var spex43Adapters = GetIndexedAdaptersWithPnpId(availableAdaptersId, StarTechSPEX43PnpId);

                // Only a set of exactly four adapters is used, which keeps every index from 0 to 3
                // in range. A SPEX43 set wins over a SPEX42 set, and a partial set of either
                // yields string.Empty.
                if (spex43Adapters.Length == 4)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "DetectStarTechPCIeCardAdapterWithId: returning from spex43Adapters " + spex43Adapters[index]);
                    return spex43Adapters[index];
                }

                if (spex42Adapter.Length == 4)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "DetectStarTechPCIeCardAdapterWithId: returning spex43Adapters " + spex42Adapter[index]);
                    return spex42Adapter[index];
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    string.Format("DetectStarTechPCIeCardAdapterWithId: bad id {0}", id));
            }

            return retVal;
        }
    }
}
