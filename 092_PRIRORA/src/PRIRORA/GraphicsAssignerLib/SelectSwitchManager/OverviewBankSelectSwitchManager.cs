using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib.SelectSwitchManager
{
    /// <summary>
    /// Singleton used by the overviews. Its switches follow the selection.
    /// </summary>
    public sealed class OverviewBankSelectSwitchManager : BankSelectSwitchManager
    {
        /// <summary>
        /// Returns the single instance of this manager.
        /// </summary>
        public static OverviewBankSelectSwitchManager Instance { get { return ManagerInstance.Manager; } }

        /// <summary>
        /// Sets up this instance for use in the overviews.
        /// </summary>
        public OverviewBankSelectSwitchManager() : base(true) { }

        /// <summary>
        /// This class helps to ensure lazy instantiation.
        /// </summary>
        private class ManagerInstance
        {
            /// <summary>
            /// The single instance of this manager.
            /// </summary>
            internal static readonly OverviewBankSelectSwitchManager Manager = new OverviewBankSelectSwitchManager();
        }
    }
}
