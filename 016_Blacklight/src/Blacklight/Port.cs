using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ConfigurationSection = Options.Options;

namespace Blacklight
{
    /// <summary>
    ///     Allows expedient configuration of all TDM slots in response to
    ///     environment and port mode changes.
    /// </summary>
    internal class BookmarkQueue : DisposableObject
    {
        /// <summary>
        /// In bridge mode at 44.1 kHz, only connectors with a host index below this value stay
        /// active.
        /// </summary>
        private const int BridgeModeActivePortCount = 4;

        private readonly IBlacklightEnvironment blacklightEnvironment;
        private readonly SeverityTraceSource severityTraceSource;
        private readonly MadiOnBlacklightDriver madiOnBlacklight;
        private readonly IProvidesBlacklightPortMode blacklightPortModeProvider;

        /// <summary>
        ///     Initialize a new instance of the <see cref="BookmarkQueue" /> supporting the
        ///     sample rate in the given <see cref="IBlacklightEnvironment" />.
        /// </summary>
        /// <param name="blacklightEnvironment">
        ///     The <see cref="IBlacklightEnvironment" /> providing the current sample rate.
        /// </param>
        /// <param name="madiOnBlacklight">
        ///     The <see cref="MadiOnBlacklightDriver" />.
        /// </param>
        /// <param name="blacklightPortModeProvider">
        ///     The <see cref="IProvidesBlacklightPortMode" /> providing port mode.
        /// </param>
        /// <param name="severityTraceSource">
        ///     The <see cref="SeverityTraceSource" /> for severity trace logging.
        /// </param>
        public BookmarkQueue(
            IBlacklightEnvironment blacklightEnvironment,
            MadiOnBlacklightDriver madiOnBlacklight,
            IProvidesBlacklightPortMode blacklightPortModeProvider,
            SeverityTraceSource severityTraceSource)
        {
            this.blacklightEnvironment = blacklightEnvironment;
            this.madiOnBlacklight = madiOnBlacklight;
            this.blacklightPortModeProvider
                = blacklightPortModeProvider;
            this.severityTraceSource
                = severityTraceSource;
        }

        internal void ConfigureDevice(
            BlacklightDeviceType deviceType)
        {
            // The override applies only when both conditions hold. If the sample rate is unset,
            // the comparison is false.
            bool matrixBypassOverride
                = blacklightEnvironment.SampleRateStatus.SampleRate == SampleRate.Rate44p1kHz
                  && deviceType.IsBridgeDeviceType();

            foreach (PrimaryMadiPortDriver portDriver in madiOnBlacklight.PrimaryMadiPortDrivers)
            {
                // allow host terminal to work
                // -or-
                // disable MADI connector that drives host terminal in bridge mode at 44.1 kHz
                portDriver.IsActive = !matrixBypassOverride
                                      || portDriver.IndexOnHost < BridgeModeActivePortCount;
            }
        }

        internal void RefreshTdmChannelConnectionStates(int activePortNumber)
        {
            // ApplyTdmScheme pushes the scheme to every connector before the layout is built, so
            // connectors carry the scheme before their slots are configured.
            using (XmlFileLayout tdmConfiguration
                = EditorManager.CreateLayout(ApplyTdmScheme(), activePortNumber, blacklightEnvironment.SampleRateStatus))
            {
                // When no layout is produced for this scheme and port, the connectors keep their
                // current connections.
                if (tdmConfiguration == null)
                {
                    return;
                }

                severityTraceSource.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "RefreshTdmChannelConnectionStates {0}: applying {1}.",
                    this,
                    tdmConfiguration);

                tdmConfiguration.ConfigureConnectors(
                    madiOnBlacklight.PrimaryMadiPortDrivers.Select(portDriver => portDriver.MadiConnector));
            }
        }

        private TdmScheme ApplyTdmScheme()
        {
            TdmScheme tdmScheme = GetTdmScheme();

            madiOnBlacklight.PrimaryMadiPortDrivers.ForEach(
                portDriver => portDriver.MadiConnector.SetTdmScheme(tdmScheme));

            return tdmScheme;
        }

        private TdmScheme GetTdmScheme()
        {
            // Bridge mode forces the static scheme, but only when bridge devices are supported.
            // Otherwise the lock option decides.
            if (ConfigurationSection.SupportsBridgeDevices
                && blacklightPortModeProvider.BlacklightPortMode.IsBridgeMode())
            {
                return TdmScheme.Static;
            }

            if (!ConfigurationSection.CanLockToMadiOverBlacklight)
            {
                return TdmScheme.Static;
            }

            return TdmScheme.Dynamic;
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ActionScope
    {
        private readonly Dictionary<BlacklightDeviceType, IHandlesBlacklightDeviceType> handlersByDeviceType;

        [ImportingConstructor]
        private ActionScope([ImportMany] IEnumerable<IHandlesBlacklightDeviceType> handlers)
        {
            // ToDictionary throws if two handlers claim the same device type, which makes
            // composition fail.
            handlersByDeviceType = handlers.ToDictionary(
                handler => handler.HandledDeviceType,
                handler => handler);
        }

        public IHandlesBlacklightDeviceType GetDeviceTypeHandler(BlacklightDeviceType deviceType)
        {
            IHandlesBlacklightDeviceType handler;
            // An unhandled device type yields null instead of an exception, so callers must check
            // the result.
            if (!handlersByDeviceType.TryGetValue(deviceType, out handler))
            {
                return null;
            }
            return handler;
        }
    }
}
