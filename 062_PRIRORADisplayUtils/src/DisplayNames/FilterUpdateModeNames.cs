/*
 * Turns filter update modes into display labels. Three modes get spaced wording, such as "Single
 * Scene".
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class FilterUpdateModeNames
    {
        public static string FullDisplayName(this FilterUpdateMode mode)
        {
            switch (mode)
            {
                case FilterUpdateMode.SingleScene:
                    return "Single Scene";
                case FilterUpdateMode.GroupScenes:
                    return "Group Scenes";
                case FilterUpdateMode.AllScenes:
                    return "All Scenes";
                // Any other value falls back to the enum's own ToString text.
                default:
                    return mode.ToString();
            }
        }
    }
}
