/*
 * Decides whether a validated source and destination can carry the same signals, returning a
 * Result and, on success, the shared signal type. CheckSignalCompatibility looks up both domains,
 * requires each to carry signals and the carried signals to match exactly, and for audio also asks
 * for a common sample rate. An option can turn a sample-rate mismatch into a warning only. Dispose
 * marks the checker disposed so later checks throw, and drops its references.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using System.Text;
using Options;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
namespace RoutingEngine
{
  internal sealed class SignalCompatibilityChecker : DisposableObject
  {
    private static readonly TraceSource trace = new SeverityTraceSource("RoutingEngine.SignalCompatibilityChecker", SourceLevels.Warning);
    private PRIRORA.RoutingEngine.Router router;
    private DomainsManager domainsManager;
    /// <summary>
    /// Volatile, so a check on another thread reads the latest disposed value without a lock.
    /// </summary>
    private volatile bool disposed;
    public SignalCompatibilityChecker(PRIRORA.RoutingEngine.Router router)
    {
      this.router = router;
      domainsManager = NetManager.Instance.Domains;
    }
    public Result CheckSignalCompatibility(ValidatedRoute addressPair, out Signals signals)
    {
      if (disposed)
      {
        throw new ObjectDisposedException("SignalCompatibilityChecker");
      }
      Func<string> describePair = delegate { return addressPair.ToDecoratedString(DecoratedStringFlags.None); };
      // Only the verbose path is guarded; the warning traces below format the pair whenever they
      // are reached.
      if (trace.Switch.ShouldTrace(TraceEventType.Verbose))
      {
        trace.TraceEvent(TraceEventType.Verbose, 0, "CheckSignalCompatibility(" + describePair() + ").");
      }
      // Stays None on every failure return; it is set only once both sides carry equal signals.
      signals = Signals.None;
      var sourceDomain = domainsManager.GetDomain(addressPair.Source.Address);
      var sourceCarrier = sourceDomain as ICarriesSignals;
      if (sourceCarrier == null)
      {
        trace.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): source does not carry signals.", describePair());
        return Result.InsufficientSourceResources;
      }
      var destDomain = domainsManager.GetDomain(addressPair.Dest.Address);
      var destCarrier = destDomain as ICarriesSignals;
      if (destCarrier == null)
      {
        trace.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): dest does not carry signals.", describePair());
        return Result.InsufficientDestinationResources;
      }
      var sourceSignals = sourceCarrier.CarriedSignals;
      var destSignals = destCarrier.CarriedSignals;
      // Exact equality: any difference between the two Signals values is rejected.
      if (sourceSignals != destSignals)
      {
        trace.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): domains are incompatible ({1}->{2}).", describePair(), sourceSignals, destSignals);
        return Result.IncompatibleSignals;
      }
      signals = sourceSignals;

      SampleRate[] sampleRates;
      // The sample-rate check runs only when the signals equal Audio exactly; a None common rate
      // means the domains share no rate.
      if ((signals == Signals.Audio)
        && (NetManager.Instance.GetCommonAudioSampleRate(new[] { sourceDomain, destDomain }, out sampleRates) == SampleRate.None))
      {
        trace.TraceEvent(TraceEventType.Warning, 0, "CheckSignalCompatibility({0}): domains have incompatible audio sample rates {1}", describePair(), FormatSampleRates(sampleRates));
        // When the option allows mismatched rates, the mismatch is only warned about and the
        // result falls through to Ok.
        if (!Options.Options.AllowsRoutesWithMismatchedAudioSampleRates)
        {
          return Result.MismatchedSampleRates;
        }
      }
      return Result.Ok;
    }
    /// <summary>
    /// Wraps each rate in brackets, so two rates give "[first][second]".
    /// </summary>
    private string FormatSampleRates(IEnumerable<SampleRate> sampleRates)
    {
      var builder = new StringBuilder();
      foreach (var sampleRate in sampleRates)
      {
        builder.Append("[").Append(sampleRate).Append("]");
      }
      return builder.ToString();
    }
    protected override void Dispose(bool canDisposeManagedResources)
    {
      try
      {
        disposed = true;
        if (canDisposeManagedResources)
        {
          router = null;
          domainsManager = null;
        }
      }
      finally
      {
        base.Dispose(canDisposeManagedResources);
      }
    }
  }
}
