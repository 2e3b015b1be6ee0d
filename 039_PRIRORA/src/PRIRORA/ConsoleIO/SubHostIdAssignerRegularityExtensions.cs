/*
 * Translates an AssignerRegularity into the SubHostID it belongs to, using one fixed table.
 * Callers can test whether a mapping exists, convert and throw when there is none, or try the
 * conversion and get a bool back.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO
{
    public static class SubHostIdAssignerRegularityExtensions
    {
        /// <summary>
        /// Not every regularity is listed, and some map to differently named IDs: for example Rack
        /// maps to EffectsRack, TriggerEvent to Event, MonitorSelectionSection to MonitorSection
        /// and Monitor to SignalSwitcher.
        /// </summary>
        private static readonly Dictionary<AssignerRegularity, SubHostID> MappingTable = new Dictionary<AssignerRegularity, SubHostID>
        {
            { AssignerRegularity.InputChannel, SubHostID.Channel },
            { AssignerRegularity.DryInputChannel, SubHostID.DryChannel },
            { AssignerRegularity.Aux, SubHostID.Aux },
            { AssignerRegularity.DryAux, SubHostID.DryAux },
            { AssignerRegularity.Stem, SubHostID.Stem },
            { AssignerRegularity.DryStem, SubHostID.DryStem },
            { AssignerRegularity.Master, SubHostID.Master },
            { AssignerRegularity.DryMaster, SubHostID.DryMaster },
            { AssignerRegularity.Rack, SubHostID.EffectsRack },
            { AssignerRegularity.VCA, SubHostID.Vca },
            { AssignerRegularity.TalkbackChannel, SubHostID.Talkback },
            { AssignerRegularity.TriggerEvent, SubHostID.Event },
            { AssignerRegularity.SoloChannel, SubHostID.SoloChannel },
            { AssignerRegularity.MatrixChannel, SubHostID.MatrixChannel },
            { AssignerRegularity.Matrix, SubHostID.Matrix },
            { AssignerRegularity.Scene, SubHostID.Scene },
            { AssignerRegularity.Madi, SubHostID.Madi },
            { AssignerRegularity.BlacklightPort, SubHostID.Blacklight },
            { AssignerRegularity.Dante, SubHostID.Dante },
            { AssignerRegularity.EffectsLoop, SubHostID.EffectsLoop },
            { AssignerRegularity.TrackBus, SubHostID.TrackBus },
            { AssignerRegularity.MixMinus, SubHostID.MixMinus },
            { AssignerRegularity.AFLBus, SubHostID.AflBus },
            { AssignerRegularity.PFLBus, SubHostID.PflBus },
            { AssignerRegularity.ToneBus, SubHostID.ToneBus },
            { AssignerRegularity.IdentBus, SubHostID.IdentBus },
            { AssignerRegularity.StudioMonitor, SubHostID.StudioMonitor },
            { AssignerRegularity.MonitorSelectionSection, SubHostID.MonitorSection },
            { AssignerRegularity.Monitor, SubHostID.SignalSwitcher }
        };

        /// <summary>
        /// True exactly when the table has the regularity, so a true result means ToSubHostId will
        /// not throw.
        /// </summary>
        public static bool MapsToSubHostId(this AssignerRegularity regularity)
        {
            return MappingTable.ContainsKey(regularity);
        }

        /// <summary>
        /// Throwing conversion, for callers that expect a mapping to exist.
        /// </summary>
        public static SubHostID ToSubHostId(this AssignerRegularity regularity)
        {
            SubHostID subHostId;
            if (MappingTable.TryGetValue(regularity, out subHostId))
            {
                return subHostId;
            }

            // An unmapped regularity throws ArgumentOutOfRangeException naming the regularity
            // parameter.
            throw new ArgumentOutOfRangeException("regularity");
        }

        /// <summary>
        /// Non-throwing form: returns false for an unmapped regularity and leaves subHostId at the
        /// default SubHostID value.
        /// </summary>
        public static bool ToSubHostId(this AssignerRegularity regularity, out SubHostID subHostId)
        {
            return MappingTable.TryGetValue(regularity, out subHostId);
        }
    }
}
