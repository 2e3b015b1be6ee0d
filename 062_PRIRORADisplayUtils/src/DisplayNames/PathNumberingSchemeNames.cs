/*
 * Turns path numbering schemes into display labels. Default and AutoRenumber get their own text.
 */
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class PathNumberingSchemeNames
    {
        public static string FullDisplayName(this PathNumberingScheme scheme)
        {
            switch (scheme)
            {
                case PathNumberingScheme.Default:
                    return "Default";
                case PathNumberingScheme.AutoRenumber:
                    return "Auto-Renumber";
                // Unlike the filter mode labels, any other scheme shows as "Unknown" instead of
                // its enum name.
                default:
                    return "Unknown";
            }
        }
    }
}
