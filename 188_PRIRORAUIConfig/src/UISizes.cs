using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIConfig
{
    /// <summary>
    /// Some UI layout sizes that are required by both drawing and mapping itself.
    /// </summary>
    public class UISizes
    {
        /// <summary>
        /// Maximum of 4 Zoom Banks per page for overview screens (i.e., all the strips)
        /// </summary>
        public const int UIOverviewZoomBanksPerPage = 4;

        /// <summary>
        /// Fixed number of tiles per bank
        /// </summary>
        public const int UIBankSize = 16;

        /// <summary>
        /// Number of banks per "page" when not in zoom mode. So 16 tiles per standard bank.
        /// </summary>
        public const int UIStandardBanksPerPage = 16;

        /// <summary>
        /// we have 4 bank key mapped in standard mode - so 4 tiles. One is the "lead" tile, while 3 are used for settings clearing
        /// </summary>
        public const int UIStandardTilesPerPage = 4;

        /// <summary>
        /// In zoom mode each tile is "the bank" so only a single tile per page.
        /// </summary>
        public const int UIZoomTilePerPage = 1; // A tile is a bank in "zoom" mode

        /// <summary>
        /// Size of the PGM or PST bank that makes up a single pane in EQ3G
        /// </summary>
        public const int MatrixInputGUIBankSize = 8; // 8 channels for the DSP banks in VMUK/VLM

        /// <summary>
        /// Number of buses in display (the master is displayed on screen 2)
        /// </summary>
        public const int NumBusInStripDisplay = 8;

        /// <summary>
        /// Number of mute groups in display
        /// </summary>
        public const int NumMuteGroupsInStripDisplay = 10;

        /// <summary>
        /// The maximum number of screens with channel strips controllable by the normal selection of channels
        /// </summary>
        public const int MaxMainScreens = 2; // i.e., up to backstops on console/rack.

        /// <summary>
        /// The function panel consists of (assignment 8 or 10), Rotary 1,2,3,4, Touchscreen 1,2,3,4, Master Gain.
        /// Newer live and desk consoles have encoder press buttons as well.
        /// Tempest also has backstop PFL control
        /// </summary>
        public readonly static int FunctionPanelGroupSize = 10 + (Options.Options.HasFunctionPanelGroupEncoderPressLabels ? 1 : 0) + (Options.Options.HasBackstopPfl ? 1 : 0);

        /// <summary>
        /// MaxChannelViews: the maximum number of channel views in the system
        /// For most systems this is 1; for Turbo/Tempest, each card (up to the max of 10 strips wide) can have
        /// its own channel view.
        /// </summary>
        static readonly int captionSet = Options.Options.HasSeparateChannelViews ? AssignerControlLocationHelper.GetChannelViewControlLocations().Count() : 1;
        /// <summary>
        /// Without separate channel views this is always 1. With them it is the count of channel
        /// view control locations, read once when the class is first used.
        /// </summary>
        public static int MaxChannelViews { get { return captionSet; } }

        /// <summary>
        /// Both numbers are 1-based and each screen holds UIBankSize strips. For example, strip 3
        /// on screen 2 gives 16 * 1 + 3 = 19. No range check is made, so a screenStrip above
        /// UIBankSize gives a number that belongs to the next screen.
        /// </summary>
        public static int ScreenStripToSurfaceStrip(int screenStrip, int screenNumber)
        {
            return (UIBankSize * (screenNumber - 1)) + screenStrip;
        }
        public static int SurfaceStripToScreenStrip(int surfaceStrip, out int screenNumber)
        {
            // Inverse of ScreenStripToSurfaceStrip for surfaceStrip of 1 or more, where screen and
            // strip both come back 1-based. Shifting to 0-based before % and / keeps strip 16 on
            // screen 1 instead of rolling over to screen 2.
            int screenStrip = ((surfaceStrip - 1) % UIBankSize) + 1;
            // For example, surface strip 17 gives screenNumber 2 with screenStrip 1, and surface
            // strip 16 gives screenNumber 1 with screenStrip 16.
            screenNumber = ((surfaceStrip - 1) / UIBankSize) + 1;
            return screenStrip;
        }
    }
}
