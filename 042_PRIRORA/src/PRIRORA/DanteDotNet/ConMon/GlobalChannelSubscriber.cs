/*
 * Remembers the channel types that have been globally subscribed, and sends subscribe and
 * unsubscribe requests through a Client. Each request gets a response handler attached. On success
 * the handler adds the channel to the list or removes it. On failure the handler resubmits the
 * same request object until its ResponseCount reaches maxResubmissions. FormatPciture asks the
 * client for each remembered channel and requests a new subscription for any channel the client
 * reports as not subscribed. The list is locked on every access, since responses and callers may
 * run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.ConMon
{
  public sealed class GlobalChannelSubscriber
  {
    /// <summary>
    /// Resubmission happens only while ResponseCount is below 10. A response with ResponseCount 9
    /// is resubmitted; one with 10 is not.
    /// </summary>
    private const uint maxResubmissions = 10;

    private readonly Client client;
    /// <summary>
    /// Changed only in the response handlers; a channel is added once, on its first successful
    /// subscribe.
    /// </summary>
    private readonly List<ChannelType> globalSubscriptions = new List<ChannelType>();

    private static readonly SeverityTraceSource sts = new SeverityTraceSource(nameof(GlobalChannelSubscriber), SourceLevels.Information);


    internal GlobalChannelSubscriber(Client theCLient)
    {
      client = theCLient;
    }


    private Client Client
    {
      get { return client; }
    }


    public ChannelType[] AllSubscriptions
    {
      get
      {
        lock (globalSubscriptions)
        {
          return globalSubscriptions.ToArray();
        }
      }
    }


    /// <summary>
    /// Asks the client rather than the local list, so the answer can differ from AllSubscriptions.
    /// </summary>
    public bool IsGloballySubscribedToChannel(ChannelType channelType)
    {
      return Client.IsOnSubscribedChannel(channelType);
    }


    /// <summary>
    /// The handler is attached once per request. Resubmissions reuse the same request object, so
    /// they do not attach it again.
    /// </summary>
    public void GlobalSubscribe(GlobalSubscriptionRequest request)
    {
      PriroraAssert.Assert(request != null);
      sts.TraceEvent(TraceEventType.Verbose,
        0, $"{nameof(GlobalSubscribe)}({request})");

      request.Callback += ProcessGlobalSubscribeResponse;
      // The false argument marks a first submission; resubmissions pass true.
      Client.RequestGlobalSubscribe(request, false);
    }


    public void GlobalUnsubscribe(GlobalSubscriptionRequest request)
    {
      PriroraAssert.Assert(request != null);
      sts.TraceEvent(TraceEventType.Verbose,
        0, $"{nameof(GlobalUnsubscribe)}({request})");

      request.Callback += ProcessGlobalUnsubscribeResponse;
      Client.RequestGlobalUnsubscribe(request, false);
    }


    /// <summary>
    /// Builds fresh requests for remembered channels the client does not report as subscribed. The
    /// remembered list itself is left unchanged; a later success does not add a duplicate, because
    /// of the Contains check.
    /// </summary>
    internal void FormatPciture()
    {
      sts.TraceEvent(TraceEventType.Verbose, 0,
        "Remaking subscriptions.");
      lock (globalSubscriptions)
      {
        // request subscribe for each value in globalSubscriptions
        foreach (GlobalSubscriptionRequest request in
          globalSubscriptions
          .Where(IsNotGloballySubscribed)
          .Select(ct => new GlobalSubscriptionRequest(ct)))
        {
          GlobalSubscribe(request);
        }
      }
    }


    private void ProcessGlobalSubscribeResponse(GlobalSubscriptionRequest request)
    {
      if (request.WasSuccessful)
      {
        sts.TraceEvent(TraceEventType.Verbose,
          0, $"{nameof(ProcessGlobalSubscribeResponse)}({request.Channel}): request succeeded");
        lock (globalSubscriptions)
        {
          // The Contains check keeps each channel at most once, even after repeated successful
          // subscriptions.
          if (!globalSubscriptions.Contains(request.Channel))
          {
            globalSubscriptions.Add(request.Channel);
          }
        }
      }
      else
      {
        if (request.ResponseCount < maxResubmissions)
        {
          sts.TraceEvent(TraceEventType.Warning, 0,
            $"{nameof(ProcessGlobalSubscribeResponse)}({request.Channel}): " +
            $"request failed ({request.ResultString}), resubmitting ({request.ResponseCount})");

          // The request is reset before it is sent again, and ResponseCount carries on across
          // attempts.
          request.ResetForResubmission();
          Client.RequestGlobalSubscribe(request, true);
        }
        else
        {
          sts.TraceEvent(TraceEventType.Error,
            0, $"{nameof(ProcessGlobalSubscribeResponse)}({request.Channel}): " +
            $"request failed ({request.ResultString}), not resubmitting ({request.ResponseCount})");
        }
      }
    }


    private void ProcessGlobalUnsubscribeResponse(GlobalSubscriptionRequest request)
    {
      if (request.WasSuccessful)
      {
        sts.TraceEvent(TraceEventType.Verbose,
          0, $"{nameof(ProcessGlobalUnsubscribeResponse)}({request.Channel}): request succeeded");

        lock (globalSubscriptions)
        {
          // One Remove is enough because the list never holds duplicates.
          globalSubscriptions.Remove(request.Channel);
        }
      }
      else
      {
        if (request.ResponseCount < maxResubmissions)
        {
          sts.TraceEvent(TraceEventType.Warning, 0,
            $"{nameof(ProcessGlobalUnsubscribeResponse)}({request.Channel}): " +
            $"request failed ({request.ResultString}), resubmitting ({request.ResponseCount})");

          // Resubmits the same request, with the same limit as for subscriptions.
          request.ResetForResubmission();
          Client.RequestGlobalUnsubscribe(request, true);
        }
        else
        {
          sts.TraceEvent(TraceEventType.Error,
            0, $"{nameof(ProcessGlobalUnsubscribeResponse)}({request.Channel}): " +
            $"request failed ({request.ResultString}), not resubmitting ({request.ResponseCount})");
        }
      }
    }


    /// <summary>
    /// Used as the filter in FormatPciture.
    /// </summary>
    private bool IsNotGloballySubscribed(ChannelType ct)
    {
      return !IsGloballySubscribedToChannel(ct);
    }
  }
}
