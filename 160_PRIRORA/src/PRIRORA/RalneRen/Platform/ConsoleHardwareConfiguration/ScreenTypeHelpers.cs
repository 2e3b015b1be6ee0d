using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    /// <summary>
    /// The screen id of each kind of console screen and back (the graphics assigner, 092): the main screen is Main,
    /// the overview screen beside it External and the pop-up screen Small.
    /// </summary>
    public static class ScreenTypeHelpers
    {
        public static ScreenID ToScreenId(this ScreenType screenType)
        {
            switch (screenType)
            {
                case ScreenType.Main: return ScreenID.Main;
                case ScreenType.Overview: return ScreenID.External;
                case ScreenType.PopUp: return ScreenID.Small;
                default: return ScreenID.NotDefined;
            }
        }

        /// <summary>False, with Main, for a screen id that is no console screen.</summary>
        public static bool ToScreenType(ScreenID screenId, out ScreenType screenType)
        {
            switch (screenId)
            {
                case ScreenID.Main: screenType = ScreenType.Main; return true;
                case ScreenID.External: screenType = ScreenType.Overview; return true;
                case ScreenID.Small: screenType = ScreenType.PopUp; return true;
                default: screenType = ScreenType.Main; return false;
            }
        }
    }
}
