namespace PRIRORA.CmdInterp.OutputFormatting
{
    /// <summary>
    /// Short forms of values for table cells
    /// </summary>
    public static class OutputFormattingExtensions
    {
        /// <summary>
        /// "X" for true, nothing for false
        /// </summary>
        public static string ToCheckMarkString( this bool value )
        {
            return value ? "X" : string.Empty;
        }

        /// <summary>
        /// "Y" or "N"
        /// </summary>
        public static string ToYNString( this bool value )
        {
            return value ? "Y" : "N";
        }

        /// <summary>
        /// "Y" or "N"; nothing while the value is not known
        /// </summary>
        public static string ToYNString( this bool? value )
        {
            return value.HasValue ? value.Value.ToYNString() : string.Empty;
        }
    }
}
