/*
 * Builds long and short names with an optional format part appended, as extension methods on
 * IRepresentsNameValue.
 */
#region Using Directives
#endregion Using Directives

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class RepresentsNameValueExtensions
    {
        #region Public Methods
        public static string BuildLongNameWithFormatSuffix(this IRepresentsNameValue nameValue) => nameValue.LongName + nameValue.ExtractAppendableFormatComponent();

        public static string BuildShortNameWithFormatSuffix(this IRepresentsNameValue nameValue) => nameValue.ShortName + nameValue.ExtractAppendableFormatComponent();

        /// <summary>
        /// A non-empty FormatComponent is returned with one leading space, so "Gain" and "L" give
        /// "Gain L". An empty one adds nothing, and a null one throws at .Length.
        /// </summary>
        public static string ExtractAppendableFormatComponent(this IRepresentsNameValue nameValue)
        {
            string formatString = nameValue.FormatComponent;
            return formatString.Length > 0 ? $" {formatString}" : string.Empty;
        }
        #endregion Public Methods
    }
}
