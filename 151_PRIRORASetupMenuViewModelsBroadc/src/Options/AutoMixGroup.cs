/*
 * Holds the controls for one automix group's row. The row gets a background colour chosen by the
 * group's regular number, three value-and-text controls and four LED switch controls. All of them
 * are created once in the constructor and exposed read-only, so the setup view model can bind each
 * one to a control name.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class AutoMixGroup
    {
        public AutoMixGroup(int regular)
        {
            // The regular number indexes the row colour table directly, so it must be a valid
            // index into that table.
            Background = ColourConstants.SetupObjectRowColourTypes[regular];
            Regular = regular;
            SlaveDepth = new();
            Attack = new();
            Release = new();
            FollowMute = new();
            FollowMainFader = new();
            FollowSecondaryFader = new();
            LegacyMode = new();
        }

        /// <summary>
        /// There are seven columns, numbered 0 to 6, one per control property;
        /// AutoMixSetupViewModel uses them as keys to look up each control's name fragment.
        /// </summary>
        public enum Column:int { SlaveDepth, Attack, Release, FollowMute, FollowMainFader, FollowSecondaryFader, LegacyMode }

        public LedColourType Background { get; }
        public int Regular { get; }
        public DisplayStringAndRealValueViewModel SlaveDepth { get; }
        public DisplayStringAndRealValueViewModel Attack { get; }
        public DisplayStringAndRealValueViewModel Release { get; }
        public LedSwitchAssignerControlViewModel FollowMute { get; }
        public LedSwitchAssignerControlViewModel FollowMainFader { get; }
        public LedSwitchAssignerControlViewModel FollowSecondaryFader { get; }
        public LedSwitchAssignerControlViewModel LegacyMode { get; }
    }
}
