/*
 * Maps each ownership state to a two-entry array of labels through an extension method. Any state
 * other than the four handled ones throws ArgumentOutOfRangeException.
 */
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal static class TreeNodeManagerPaneEditor
    {
        /// <summary>
        /// Returns the shared static arrays themselves, not copies, and Unowned and PendingOwn get
        /// the same array instance.
        /// </summary>
        public static string[] DeployDeployment(this OwnershipState state)
        {
            switch (state)
            {
                case OwnershipState.Unowned:
                {
                    return UnownedNames;
                }
                case OwnershipState.PendingOwn:
                {
                    return OwningNames;
                }
                case OwnershipState.Owned:
                {
                    return TakingNames;
                }
                case OwnershipState.PendingClear:
                {
                    return ReleasingNames;
                }
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        private static readonly string[] OwningNames = new[] { @"Own ", @"Own" };
        private static readonly string[] TakingNames = new[] { @"Take", @"Take" };
        private static readonly string[] ReleasingNames = new[] { @"Rel ", @"Release" };
        /// <summary>
        /// This field must stay below OwningNames. Static initializers run in text order, so if it
        /// were placed above, it would be null.
        /// </summary>
        private static readonly string[] UnownedNames = OwningNames;
    }
}
