namespace PRIRORA.ConfigImportExport
{
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    /// Derives format ids from the attributes on FormatName members.
    /// </summary>
    public static class FormatNameExtensions
    {
        /// <summary>
        /// Converts a FormatName to the corresponding FormatId.
        /// </summary>
        public static FormatId BuildFormatId(this FormatName formatName)
        {
            // The id pairs the Description text with the NumComponents value, e.g. FiveOne gives
            // ("5.1", 6).
            return new FormatId(formatName.ToDescription(), formatName.GetNumComponents());
        }

        /// <summary>
        /// Gets the number of components for the specified format
        /// </summary>
        public static int GetNumComponents(this FormatName formatName)
        {
            NumComponentsAttribute[] attrs =
                (NumComponentsAttribute[]) (typeof (FormatName).GetField(formatName.ToString())).GetCustomAttributes(
                    typeof (NumComponentsAttribute),
                    false);
            // A member without the attribute yields 0 instead of throwing.
            if (attrs.Length == 0)
            {
                return 0;
            }

            return attrs.First().NumComponents;
        }

    }
}
