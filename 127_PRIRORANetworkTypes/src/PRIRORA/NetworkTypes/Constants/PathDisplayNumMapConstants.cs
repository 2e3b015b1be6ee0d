using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.Constants
{
    /// <summary>
    /// The path regularities whose display numbering the console configuration sets, one
    /// "&lt;Regularity&gt;PathDisplayNumMap" config function each.
    /// </summary>
    public static class PathDisplayNumMapConstants
    {
        public static readonly IReadOnlyList<MapConfigData> MappedRegularities = new[]
        {
            new MapConfigData(AssignerRegularity.NonDryInputChannel),
            new MapConfigData(AssignerRegularity.NonDryStem),
            new MapConfigData(AssignerRegularity.NonDryAux),
            new MapConfigData(AssignerRegularity.NonDryMixMaster),
            new MapConfigData(AssignerRegularity.DryInputChannel),
            new MapConfigData(AssignerRegularity.DryStem),
            new MapConfigData(AssignerRegularity.DryAux),
            new MapConfigData(AssignerRegularity.DryMixMaster),
            new MapConfigData(AssignerRegularity.VcaGroups),
            new MapConfigData(AssignerRegularity.Osc),
            new MapConfigData(AssignerRegularity.SoloInputChannel),
            new MapConfigData(AssignerRegularity.MixMinusOutput),
            new MapConfigData(AssignerRegularity.TrackInputs),
            new MapConfigData(AssignerRegularity.AflListen),
            new MapConfigData(AssignerRegularity.PflListen),
            new MapConfigData(AssignerRegularity.StudioMonitorOutputs),
            new MapConfigData(AssignerRegularity.ControlRoomMonitorOutputs),
            new MapConfigData(AssignerRegularity.ToneBusBlock),
            new MapConfigData(AssignerRegularity.MatrixOutput),
        };

        /// <summary>One path regularity that has a display number map.</summary>
        public class MapConfigData
        {
            public MapConfigData(AssignerRegularity regularity)
            {
                Regularity = regularity;
            }

            public AssignerRegularity Regularity { get; }
        }
    }
}
