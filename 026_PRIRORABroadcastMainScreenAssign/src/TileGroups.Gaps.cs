using System;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    // Members of TileGroups that its other files call and no file of the first commit holds.
    public partial class TileGroups
    {
        /// <summary>
        /// The last mute group: the master tile's mute switch groups (AllocateMenu, GenerateMasterTileGroupings,
        /// ReplaceComponent) are built for the MuteGroup regulars 1 to this one.
        /// </summary>
        static int sessionHeader => AssignerRegularityHelper.Max(AssignerRegularity.MuteGroup);

        /// <summary>
        /// The selection of each strip function panel's main section, one of the FunctionPanelControlGroupType
        /// sections that BuildGroups_StripFPControls builds for the strip: a strip's "StripFPMainSection" function
        /// (StripGroup, strip) holds the section in use; setting it connects that section's control group
        /// ("StripFPControls." + section) to its controls and disconnects the strip's other sections.
        /// </summary>
        void BuildGroups_stripFpMainSections()
        {
            foreach (ControlGroupSpecifier stripSpecifier in GetControlGroupSpecifiers(AssignerRegularity.StripGroup, null, null, 0, null))
            {
                ControlGroupSpecifier strip = stripSpecifier;
                new EventEnumAssignerFunction<FunctionPanelControlGroupType>("StripFPMainSection", strip.Regularity, strip.Regular, strip.Index,
                    FunctionPanelControlGroupType.Switches, section => SelectStripFpMainSection(strip, section));
            }
        }

        static void SelectStripFpMainSection(ControlGroupSpecifier strip, FunctionPanelControlGroupType selectedSection)
        {
            foreach (FunctionPanelControlGroupType section in Enum.GetValues(typeof(FunctionPanelControlGroupType)))
            {
                ControlGroup sectionControls = Singleton<GroupManager>.Instance.FindControlGroup(strip.ToControlGroupId("StripFPControls." + section));
                sectionControls?.SetDisconnectFromControls(section != selectedSection);
            }
        }
    }
}
