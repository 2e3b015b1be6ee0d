/*
 * Holds the export data for a path with two inputs, keeping one route entry per format leg for
 * each input. The detailed constructor builds both arrays from the format names. GetAllRouteInfos
 * walks the two arrays in step and relies on FormatWidth matching their lengths.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [DataContract]
    public class DualInputPathExportData : PathExportData
    {
        public DualInputPathExportData(AssignerRegularity regularity, int displayRegular, string name,
                                       string[] formatNames)
            : base(regularity, displayRegular, name)
        {
            // formatNames must be non-null; its length sets FormatWidth and both array sizes. With
            // names L and R, each array gets two entries, named after the path plus L or R.
            FormatWidth = formatNames.Length;
            Input1RouteInfo = new InputRouteInfo[FormatWidth];
            Input2RouteInfo = new InputRouteInfo[FormatWidth];

            for (var i = 0; i < FormatWidth; ++i)
            {
                // Legs are numbered from 1, so array index 0 holds leg 1.
                var formatLeg = i + 1;
                Input1RouteInfo[i] = new InputRouteInfo(new RegularAndRegularity(Regularity, DisplayRegular),
                                                        RoutingAssignerArgs.RoutingPoint.Input,
                                                        PathName + " " + formatNames[i],
                                                        formatLeg);
                Input2RouteInfo[i] = new InputRouteInfo(new RegularAndRegularity(Regularity, DisplayRegular),
                                                        RoutingAssignerArgs.RoutingPoint.Input2,
                                                        PathName + " " + formatNames[i],
                                                        formatLeg);
            }
        }

        public DualInputPathExportData()
        {
            // Empty arrays agree with FormatWidth left at 0, so GetAllRouteInfos yields nothing.
            Input1RouteInfo = Array.Empty<InputRouteInfo>();
            Input2RouteInfo = Array.Empty<InputRouteInfo>();
        }

        [DataMember]
        [ProtoMember(1)]
        public InputRouteInfo[] Input1RouteInfo { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public InputRouteInfo[] Input2RouteInfo { get; private set; }

        /// <summary>
        /// Interleaves the inputs per leg: input 1 leg 1, then input 2 leg 1, then input 1 leg 2,
        /// and so on.
        /// </summary>
        public override IEnumerable<InputRouteInfo> GetAllRouteInfos()
        {
            for (var i = 0; i < FormatWidth; ++i)
            {
                yield return Input1RouteInfo[i];
                yield return Input2RouteInfo[i];
            }
        }
    }
}
