using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.ScreenPageMenu
{
    /// <summary>
    /// The front-panel menu of a screen page: the menu's functions offer each user selection to
    /// the page before it takes effect.
    /// </summary>
    public abstract class ScreenPageMenuSetup
    {
        /// <summary>
        /// A user's selection on one of this menu's functions. False refuses it: the function keeps
        /// its value.
        /// </summary>
        public abstract bool UserInput(ValueEventArgs args);
    }
}
