/*
 * Extension for a device driver that gathers the ownership contexts of its channels in one domain
 * and registers them with each ownership macro parameter.
 */
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal static class ServerListPaneEditor
    {
        #region Methods

        public static void ListDomain(this PRIRORA.MixedFormatStageBox.Driver.DeviceDriver valuesDisposed, OwnershipMacroDeviceParameter[] currentPath,
                                    DomainId currentWindow = DomainId.DynamicRouting)
        {
            SolutionStreamPaneEditor e = new SolutionStreamPaneEditor();
            e.valuesDisposed = currentWindow;
            // The driver must be a DanteDeviceDriver or the cast throws. Channels without a domain
            // or in another domain are skipped, as are those not implementing IOwnable;
            // BuilderEventArgsPaneEditor matches only MicGainAndPolarity, not the default
            // DynamicRouting.
            var ownershipContexts =
                (from ownable in
                     ((DanteDeviceDriver)valuesDisposed).DanteDeviceIO.Where(e.SplitFunction).
                                    OfType<IOwnable>()
                 select ownable.OwnershipContext).ToArray();

            // Every parameter receives the same array. A BuilderEventArgsPaneEditor whose enforcer
            // is null adds a null context to that array.
            foreach (var ownershipMacroDeviceParameter in currentPath)
            {
                ownershipMacroDeviceParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }

        #endregion

        private sealed class SolutionStreamPaneEditor
        {
            #region Instance Fields

            public DomainId valuesDisposed;

            #endregion

            #region Overrides

            internal bool SplitFunction(DanteDeviceIO valuesDisposed)
            {
                return valuesDisposed.OwnershipDomainId.HasValue &&
                       valuesDisposed.OwnershipDomainId.Value == this.valuesDisposed;
            }

            #endregion
        }
    }
}
