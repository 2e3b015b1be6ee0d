/*
 * Exposes the solo options page as eleven LED switches plus four row background colours. Both AFL
 * buses have an additive switch, and both PFL buses have additive, cancel-on-fader-open and
 * reselect-on-fader-close switches; three more switches cover solo in place, backstop PFL and tile
 * PFL. The constructor creates every switch and picks the colours, and LoadInScope binds each
 * switch to its named control in the given scope. Unlike the other pages, the switches are not
 * added as children, so they are reached only through their properties and LoadInScope.
 */
using static PRIRORA.AssignerLib.Assigner;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class SoloSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public SoloSetupViewModel()
        {
            // Takes entries 1 to 4 of the shared row colour table, so that table needs at least
            // five entries; entry 0 is not used here.
            BgColColourAfl1 = ColourConstants.SetupObjectRowColourTypes[1];
            BgColColourPfl1 = ColourConstants.SetupObjectRowColourTypes[2];
            BgColColourAfl2 = ColourConstants.SetupObjectRowColourTypes[3];
            BgColColourPfl2 = ColourConstants.SetupObjectRowColourTypes[4];

            // Every switch is created here, so none of the properties is null when LoadInScope
            // binds them.
            Afl1Additive = new LedSwitchAssignerControlViewModel();
            Pfl1Additive = new LedSwitchAssignerControlViewModel();
            Pfl1CancelOnFaderOpen = new LedSwitchAssignerControlViewModel();
            Pfl1ReselectOnFaderClose = new LedSwitchAssignerControlViewModel();

            Afl2Additive = new LedSwitchAssignerControlViewModel();
            Pfl2Additive = new LedSwitchAssignerControlViewModel();
            Pfl2CancelOnFaderOpen = new LedSwitchAssignerControlViewModel();
            Pfl2ReselectOnFaderClose = new LedSwitchAssignerControlViewModel();

            SipEnable = new LedSwitchAssignerControlViewModel();
            BackstopPfl = new LedSwitchAssignerControlViewModel();
            TilePflDisabled = new LedSwitchAssignerControlViewModel();
        }
        public LedSwitchAssignerControlViewModel Afl1Additive { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl1Additive { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl1CancelOnFaderOpen { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl1ReselectOnFaderClose { get; private set; }

        public LedSwitchAssignerControlViewModel Afl2Additive { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl2Additive { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl2CancelOnFaderOpen { get; private set; }
        public LedSwitchAssignerControlViewModel Pfl2ReselectOnFaderClose { get; private set; }

        public LedSwitchAssignerControlViewModel SipEnable { get; private set; }
        public LedSwitchAssignerControlViewModel BackstopPfl { get; private set; }
        public LedSwitchAssignerControlViewModel TilePflDisabled { get; private set; }

        public LedColourType BgColColourAfl1 { get; private set; }
        public LedColourType BgColColourPfl1 { get; private set; }
        public LedColourType BgColColourAfl2 { get; private set; }
        public LedColourType BgColColourPfl2 { get; private set; }

        /// <summary>
        /// Each call binds one switch to the control of that name at the scope's location; the
        /// order is grouped by function, not by bus.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            Afl1Additive.BuildAssignerControl(assignerScope, "AdditiveSoloAfl1");
            Afl2Additive.BuildAssignerControl(assignerScope, "AdditiveSoloAfl2");
            Pfl1Additive.BuildAssignerControl(assignerScope, "AdditiveSoloPfl1");
            Pfl2Additive.BuildAssignerControl(assignerScope, "AdditiveSoloPfl2");
            Pfl1CancelOnFaderOpen.BuildAssignerControl(assignerScope, "CancelOnFaderOpenPfl1");
            Pfl2CancelOnFaderOpen.BuildAssignerControl(assignerScope, "CancelOnFaderOpenPfl2");
            Pfl1ReselectOnFaderClose.BuildAssignerControl(assignerScope, "ReselectOnFaderClosePfl1");
            Pfl2ReselectOnFaderClose.BuildAssignerControl(assignerScope, "ReselectOnFaderClosePfl2");
            SipEnable.BuildAssignerControl(assignerScope, "SoloInPlaceEnable");
            BackstopPfl.BuildAssignerControl(assignerScope, "BackstopPflEnable");
            TilePflDisabled.BuildAssignerControl(assignerScope, "TilePflDisabled");
        }
    }
}
