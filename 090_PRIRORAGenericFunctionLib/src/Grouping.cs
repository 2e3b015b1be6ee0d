namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Names of the groupings a <see cref="GroupingAttribute"/> gives a function (039's controllers
    /// name them so).
    /// </summary>
    public static class Grouping
    {
        /// <summary>The function takes part in no grouping.</summary>
        public const string None = "None";
    }
}
