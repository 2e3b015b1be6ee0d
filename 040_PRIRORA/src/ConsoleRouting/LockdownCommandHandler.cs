/*
 * Turns console lockdown requests into lockdown registry changes and console output. Each public
 * method first asserts the address is not FullyMasked. It then acts on the shared LockdownRegistry
 * singleton with the single DiagnosticLockdownToken instance and prints a line naming the domain
 * through GetDisplayName. ToggleLockdown only reads the tokens registered at the address and then
 * delegates to the add or remove method, so it prints exactly the messages those methods print.
 */
using System;

using IONet = PRIRORA.IONet;
using UtilsLib = PRIRORA.UtilsLib;
using Lockdown = PRIRORA.ConsoleRouting.Lockdown;

namespace ConsoleRouting
{
    /// <summary>
    /// Implements user-facing lockdown functionality via the provided
    /// commands.
    /// </summary>
    internal sealed class LockdownCommandHandler
    {

        private readonly IONet.NetManager netManager;

        internal LockdownCommandHandler(IONet.NetManager netManager)
        {
            this.netManager = netManager;
        }

        #region Private helpers

        /// <summary>
        /// Turns the address into the text shown in messages by looking it up in the NetManager's
        /// domains and calling ToString on the result.
        /// </summary>
        private string GetDisplayName(IONet.Address address)
        {
            UtilsLib.PriroraAssert.Assert(address != IONet.Address.FullyMasked,
                "address != Address.FullyMasked");
            return netManager.Domains.Lookup(address).ToString();
        }

        #endregion

        /// <summary>
        /// Client-facing lockdown command.
        /// </summary>
        /// <param name="address">Domain/type/instance identifies the
        /// address to act on.</param>
        public void AddToLockdown(IONet.Address address)
        {
            UtilsLib.PriroraAssert.Assert(address != IONet.Address.FullyMasked,
                "address != Address.FullyMasked");
            // Arguments are evaluated left to right, so the registry is changed before the display
            // name is built. A false result means this token was already registered at the address
            // and selects the "already" message.
            Console.WriteLine(
                UtilsLib.Singleton<Lockdown.LockdownRegistry>.Instance.RegisterTokenAgainstAddress(
                    DiagnosticLockdownToken.Instance, address)
                    ? "Locked-down {0}."
                    : "{0} is already locked-down.", GetDisplayName(address));
        }

        /// <summary>
        /// Client-facing unlock-down command.
        /// </summary>
        /// <param name="address">Domain/type/instance identifies the
        /// address to act on.</param>
        public void RemoveFromLockdown(IONet.Address address)
        {
            UtilsLib.PriroraAssert.Assert(address != IONet.Address.FullyMasked,
                "address != Address.FullyMasked");
            // False means the diagnostic token was not registered at the address. Lockdowns held
            // there by other tokens are neither removed nor reported.
            Console.WriteLine(
                UtilsLib.Singleton<Lockdown.LockdownRegistry>.Instance.DeregisterTokenFromAddress(
                    DiagnosticLockdownToken.Instance, address)
                    ? "Removed {0} from lock-down."
                    : "{0} is not already locked-down.", GetDisplayName(address));
        }

        public void ToggleLockdown(IONet.Address address)
        {
            UtilsLib.PriroraAssert.Assert(address != IONet.Address.FullyMasked,
                "address != Address.FullyMasked");
            // Only the diagnostic token decides the branch. An address locked down by some other
            // token still counts as not locked here, so toggling adds this command's token
            // alongside the other one.
            var query = UtilsLib.Singleton<Lockdown.LockdownRegistry>.Instance.GetLockdownTokens(address);

            // should work against a null collection
            if (query != null && query.Contains(DiagnosticLockdownToken.Instance))
            {
                RemoveFromLockdown(address);
                return;
            }

            AddToLockdown(address);
        }

        /// <summary>
        /// Identifies lockdowns applied via the LOCKDOWN command.
        /// </summary>
        private sealed class DiagnosticLockdownToken : Lockdown.RoutingLockdownToken
        {
            /// <summary>
            /// The same object is passed to every register, deregister and Contains call, so all
            /// lockdowns made through the LOCKDOWN command are tracked under one token.
            /// </summary>
            public static readonly DiagnosticLockdownToken Instance = new DiagnosticLockdownToken();

            public override string DisplayName { get { return "DiagnosticLockdown"; } }
        }
    }
}
