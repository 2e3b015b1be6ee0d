using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// AssignerRegularityHelper's range and label calls, written on the regularity itself (the graphics assigner,
    /// 092, calls them so).
    /// </summary>
    public static class AssignerRegularityExtensions
    {
        public static int Min(this AssignerRegularity regularity) => AssignerRegularityHelper.Min(regularity);

        public static int Max(this AssignerRegularity regularity) => AssignerRegularityHelper.Max(regularity);

        public static IEnumerable<int> AllRegulars(this AssignerRegularity regularity) => AssignerRegularityHelper.AllRegulars(regularity);

        public static int NumRegulars(this AssignerRegularity regularity) => AssignerRegularityHelper.NumRegulars(regularity);

        public static string Label(this AssignerRegularity regularity) => AssignerRegularityHelper.Label(regularity);

        public static string LongLabel(this AssignerRegularity regularity) => AssignerRegularityHelper.LongLabel(regularity);

        public static AssignerRegularity ToDry(this AssignerRegularity regularity) => AssignerRegularityHelper.ToDry(regularity);

        public static AssignerRegularity FromDry(this AssignerRegularity regularity) => AssignerRegularityHelper.FromDry(regularity);
    }
}
