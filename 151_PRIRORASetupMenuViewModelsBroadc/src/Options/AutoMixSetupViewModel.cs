/*
 * Builds the automix setup page: one AutoMixGroup for each regular number that the helper returns
 * for the automix group regularity, plus four fixed column background colours. When the page is
 * loaded into an assigner scope, each group's controls are bound to names of the form
 * AutoMixGroup{number}{column}. Each value control also gets a display name with Text appended.
 * The column table is the only link between each Column and its name fragment, so a new column
 * needs an entry there.
 */
using System.Collections.Generic;
using System.Text;
using PRIRORA.DisplayUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class AutoMixSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public AutoMixSetupViewModel()
        {
            // The four column colours come from indices 1 to 4 of the row colour table; they stay
            // the same however many groups are created.
            BgColColour1 = ColourConstants.SetupObjectRowColourTypes[1];
            BgColColour2 = ColourConstants.SetupObjectRowColourTypes[2];
            BgColColour3 = ColourConstants.SetupObjectRowColourTypes[3];
            BgColColour4 = ColourConstants.SetupObjectRowColourTypes[4];

            AutoMixGroups = new List<AutoMixGroup>();

            // Groups follow the order in which the helper yields regulars, and each group's
            // Regular is later used as the number in its control names.
            foreach (var r in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AutomixGroup))
            {
                AutoMixGroups.Add(new AutoMixGroup(r));
            }
        }

        /// <summary>
        /// Maps each column to the fragment placed after the group number in a control name; each
        /// lookup in LoadInScope depends on the key being present.
        /// </summary>
        private static readonly Dictionary<AutoMixGroup.Column, string> ColumnCtrlNames = new Dictionary<AutoMixGroup.Column, string>()
        {
            { AutoMixGroup.Column.SlaveDepth, "SlaveDepth" },
            { AutoMixGroup.Column.Attack, "Attack"  },
            { AutoMixGroup.Column.Release, "Release"  },
            { AutoMixGroup.Column.FollowMute, "FollowMute"  },
            { AutoMixGroup.Column.FollowMainFader, "FollowMainFader"   },
            { AutoMixGroup.Column.FollowSecondaryFader, "FollowSecondaryFader"  },
            { AutoMixGroup.Column.LegacyMode, "LegacyMode" }
        };

        /// <summary>
        /// These are positions in the array returned by GenerateValueAndDisplayCtrlName: the value
        /// name is at 0 and the display text name is at 1.
        /// </summary>
        public static int ValueIndex = 0;
        public static int TextIndex = 1;

        public LedColourType BgColColour1 { get; }
        public LedColourType BgColColour2 { get; }
        public LedColourType BgColColour3 { get; }
        public LedColourType BgColColour4 { get; }
        public static Dictionary<AutoMixGroup.Column, string> CtrlNames  { get => ColumnCtrlNames; }

        public List<AutoMixGroup> AutoMixGroups { get; }

        /// <summary>
        /// Example: ctrlName "Attack" with groupNum 2 gives { "AutoMixGroup2Attack",
        /// "AutoMixGroup2AttackText" }.
        /// </summary>
        public static string[] GenerateValueAndDisplayCtrlName(string ctrlName, int groupNum)
        {
            StringBuilder stringBuilder = new StringBuilder("AutoMixGroup");
            stringBuilder.Append(groupNum);
            stringBuilder.Append(ctrlName);

            // The display name is the finished value name with Text appended, so the two names
            // always share the same prefix.
            StringBuilder displayCtrlNameBuilder = new StringBuilder(stringBuilder.ToString());
            displayCtrlNameBuilder.Append("Text");

            return new string[] { stringBuilder.ToString(), displayCtrlNameBuilder.ToString() };
        }

        /// <summary>
        /// Uses the same prefix scheme without a Text companion; for example "LegacyMode" with 3
        /// gives "AutoMixGroup3LegacyMode".
        /// </summary>
        public static string GenerateLedSwitchCtrlName(string ctrlName, int groupNum)
        {
            StringBuilder stringBuilder = new StringBuilder("AutoMixGroup");
            stringBuilder.Append(groupNum);
            stringBuilder.Append(ctrlName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// For each group, loads the three value-and-text pairs one by one, then builds the four
        /// switches in a single call; if a Column key were missing from the table, the lookup would
        /// throw.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            foreach (var autoMixGroup in AutoMixGroups)
            {
                //SLAVE DEPTH
                string[] slaveDepthStrings = GenerateValueAndDisplayCtrlName(ColumnCtrlNames[AutoMixGroup.Column.SlaveDepth], autoMixGroup.Regular);
                autoMixGroup.SlaveDepth.LoadInScope(assignerScope, slaveDepthStrings[ValueIndex], slaveDepthStrings[TextIndex]);

                //ATTACK
                string[] attackStrings = GenerateValueAndDisplayCtrlName(ColumnCtrlNames[AutoMixGroup.Column.Attack], autoMixGroup.Regular);
                autoMixGroup.Attack.LoadInScope(assignerScope, attackStrings[ValueIndex], attackStrings[TextIndex]);

                //RELEASE
                string[] releaseStrings = GenerateValueAndDisplayCtrlName(ColumnCtrlNames[AutoMixGroup.Column.Release], autoMixGroup.Regular);
                autoMixGroup.Release.LoadInScope(assignerScope, releaseStrings[ValueIndex], releaseStrings[TextIndex]);

                // The four switches are passed as a dictionary that maps each switch control to
                // its generated name.
                assignerScope.BuildAssignerControls(
                    new()
                    {
                        { autoMixGroup.FollowMute, GenerateLedSwitchCtrlName(ColumnCtrlNames[AutoMixGroup.Column.FollowMute], autoMixGroup.Regular) },
                        { autoMixGroup.FollowMainFader, GenerateLedSwitchCtrlName(ColumnCtrlNames[AutoMixGroup.Column.FollowMainFader], autoMixGroup.Regular) },
                        { autoMixGroup.FollowSecondaryFader, GenerateLedSwitchCtrlName(ColumnCtrlNames[AutoMixGroup.Column.FollowSecondaryFader], autoMixGroup.Regular) },
                        { autoMixGroup.LegacyMode, GenerateLedSwitchCtrlName(ColumnCtrlNames[AutoMixGroup.Column.LegacyMode], autoMixGroup.Regular) }
                    }
                );
            }
        }
    }
}
