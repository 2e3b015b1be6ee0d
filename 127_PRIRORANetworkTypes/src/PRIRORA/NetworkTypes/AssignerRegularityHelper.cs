namespace PRIRORA.NetworkTypes
{
    /// <summary>Helpers over AssignerRegularity; members are added by the parts that call them.</summary>
    public static class AssignerRegularityHelper
    {
        /// <summary>Short label of a regularity for display texts, such as "Aux 012".</summary>
        public static string Label(AssignerRegularity regularity)
        {
            return regularity.ToString();
        }
    }
}
