using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib.SelectSwitchManager
{
    /// <summary>
    /// Singleton used by the GUI strip. It is built with shouldFollowSelect false.
    /// </summary>
    public sealed class GuiStripSelectSwitchManager : BankSelectSwitchManager
    {
        /// <summary>
        /// Returns the single instance of this manager.
        /// </summary>
        public static GuiStripSelectSwitchManager Instance { get { return ManagerInstance.Manager; } }

        /// <summary>
        /// Sets up this instance for use in the GUI strip.
        /// </summary>
        public GuiStripSelectSwitchManager()
 : base(false) // top switches never move
        {
        }

        /// <summary>
        /// This class helps to ensure lazy instantiation.
        /// </summary>
        private class ManagerInstance
        {
            /// <summary>
            /// The single instance of this manager.
            /// </summary>
            internal static readonly GuiStripSelectSwitchManager Manager = new GuiStripSelectSwitchManager();
        }

    }
}
