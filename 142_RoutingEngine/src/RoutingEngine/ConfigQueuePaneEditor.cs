/*
 * Checks whether a source and destination address pair can be routed. It compares the signal kinds
 * their domains carry and, for audio, whether the domains share a sample rate. The domains manager
 * is taken from NetManager at construction, and every lookup goes through it. After Dispose, a
 * volatile flag makes CloneResource throw, and the held references are released.
 */
using System;
using System.Diagnostics;
using System.Text;

using static System.FormattableString;

using PRIRORA.Severity;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class ConfigQueuePaneEditor : DisposableObject
    {
        /// <summary>
        /// Built at Warning level, so the verbose trace in CloneResource is skipped unless the
        /// switch is raised.
        /// </summary>
        private static readonly TraceSource ServerLoader = new SeverityTraceSource("RoutingEngine.SignalCompatibilityChecker", SourceLevels.Warning);
        /// <summary>
        /// Set by Dispose and read by CloneResource. It is volatile, so a read sees the latest
        /// value written from any thread.
        /// </summary>
        private volatile bool outputInitialized;
        private Router fontEnabled;
        private DomainsManager lastLock;

        public ConfigQueuePaneEditor(Router router)
        {
            fontEnabled = router;
            lastLock = NetManager.Instance.Domains;
        }

        /// <summary>
        /// Returns Ok only when both domains carry the same Signals value and, for audio, share a
        /// sample rate or the option permits a mismatch. carriedSignals holds the shared value once
        /// the kinds match and None otherwise.
        /// </summary>
        public Result CloneResource(TextFileManagerPaneEditor destPair, out Signals carriedSignals)
        {
            // Does the source domain exist and support a compatible signal?
            // Does the destination domain exist and support a compatible signal?
            // Does the destination domain have a compatible signal?

            if (this.outputInitialized)
            {
                throw new ObjectDisposedException("SignalCompatibilityChecker");
            }

            // ReSharper disable once ConvertToLocalFunction
            Func<string> oneFunction = () => destPair.ToDecoratedString(default(DecoratedStringFlags));
            if (ServerLoader.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                ServerLoader.TraceEvent(TraceEventType.Verbose, 0, "CheckSignalCompatibility(" + oneFunction() + ").");
            }

            // Assigned up front so the out parameter is defined on every early return.
            carriedSignals = Signals.None;

            var sourceDomain = lastLock.GetDomain(destPair.Source.Address);
            if (!(sourceDomain is ICarriesSignals sourceCarries))
            {
                ServerLoader.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): source does not carry signals.", oneFunction());
                return Result.InsufficientSourceResources;
            }

            var destDomain = lastLock.GetDomain(destPair.Dest.Address);
            if (!(destDomain is ICarriesSignals destCarries))
            {
                ServerLoader.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): dest does not carry signals.", oneFunction());
                return Result.InsufficientDestinationResources;
            }

            var sourceSignal = sourceCarries.CarriedSignals;
            var destSignal = destCarries.CarriedSignals;

            if (sourceSignal != destSignal)
            {
                ServerLoader.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): domains are incompatible ({1}->{2}).", oneFunction(), sourceSignal, destSignal);
                return Result.IncompatibleSignals;
            }

            carriedSignals = sourceSignal;

            // A default SampleRate from GetCommonAudioSampleRate is read as meaning no rate is
            // shared. The rates in srates are then listed in the warning.
            if (carriedSignals == Signals.Audio && NetManager.Instance.GetCommonAudioSampleRate(new[] { sourceDomain, destDomain }, out var srates) == default(SampleRate))
            {
                ServerLoader.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): domains have incompatible audio sample rates {1}", oneFunction(), this.SplitDevice(srates));

                // With the option set, the mismatch is only logged and the method goes on to
                // return Ok.
                if (!Options.Options.AllowsRoutesWithMismatchedAudioSampleRates)
                {
                    return Result.MismatchedSampleRates;
                }
            }

            return Result.Ok;
        }

        /// <summary>
        /// Wraps each rate in brackets and joins them with no separator, so two rates give
        /// "[a][b]".
        /// </summary>
        private string SplitDevice(System.Collections.Generic.IEnumerable<SampleRate> sampleRates)
        {
            var sb = new StringBuilder();
            foreach (var sampleRate in sampleRates)
            {
                sb.Append("[").Append(sampleRate).Append("]");
            }

            return sb.ToString();
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // The flag is set before the references are cleared. base.Dispose sits in finally,
                // so the base class gets its call regardless.
                this.outputInitialized = true;
                if (canDisposeManagedResources)
                {
                    fontEnabled = null;
                    lastLock = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
