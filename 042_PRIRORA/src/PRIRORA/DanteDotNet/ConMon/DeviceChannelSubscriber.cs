/*
 * Keeps a local list of the device channel subscriptions a Client has confirmed. Subscribe and
 * Unsubscribe attach a response handler to each request and pass it to the client, and the list
 * changes only when those handlers see a response. A successful subscribe adds or replaces the
 * matching entry, a successful unsubscribe removes and invalidates it, and a failure is resent
 * until the limit. InvalidateSubscriptions marks entries invalid but keeps them, so a later
 * RemakeInvalidatedSubscriptions can resubscribe each one. All access to the list locks on the
 * list itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DanteFacade.ConMon;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.ConMon
{
	public sealed class DeviceChannelSubscriber
	{
		private static readonly SeverityTraceSource tracer = new SeverityTraceSource(nameof(DeviceChannelSubscriber), SourceLevels.Information);

		/// <summary>
		/// A failed request is resent while its ResponseCount is below this value; at 10 or above
		/// the failure is only logged.
		/// </summary>
		private const uint maxFailedResponses = 10;

		private readonly Client client;

		private readonly List<ClientSubscription> clientSubscriptions = new List<ClientSubscription>();

		internal DeviceChannelSubscriber(Client client)
		{
			this.client = client;
		}

		private Client Client
		{
			get { return client; }
		}

		/// <summary>
		/// Uses exact equality, so this is true only when the client's count equals its maximum.
		/// </summary>
		private bool MaxSubscriptionsReached
		{
			get { return Client.NumSubscriptions == Client.MaxSubscriptions; }
		}

		public ClientSubscription[] AllSubscriptions
		{
			get
			{
				lock (clientSubscriptions)
				{
					// Returns a copy taken under the lock, so callers can iterate it while
					// response handlers change the list.
					return clientSubscriptions.ToArray();
				}
			}
		}

		/// <summary>
		/// Returns false without sending when the client is at its limit; true only means the
		/// request was sent, and the outcome arrives later in ProcessSubscribeResponse.
		/// </summary>
		public bool Subscribe(SubscriptionRequest request)
		{
			PriroraAssert.Assert(request != null);

			tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Subscribe({0})", request);

			if (MaxSubscriptionsReached)
			{
				tracer.TraceEvent(TraceEventType.Error, (int)TracingEvent.Miscellaneous, "Subscribe({0}): already reached maximum number of subscriptions.", request);
				return false;
			}

			// The handler is attached before the request goes to the client, so the response is
			// routed to ProcessSubscribeResponse.
			request.Callback += ProcessSubscribeResponse;
			Client.RequestSubscribe(request);

			return true;
		}

		/// <summary>
		/// Has no limit check and returns true every time; the local list changes only after a
		/// successful response.
		/// </summary>
		public bool Unsubscribe(SubscriptionRequest request)
		{
			PriroraAssert.Assert(request != null);

			tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Unsubscribe({0})", request);

			request.Callback += ProcessUnsubscribeResponse;
			Client.RequestUnsubscribe(request);

			return true;
		}

		internal void RemakeInvalidatedSubscriptions()
		{
			tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Remaking invalidated subscriptions.");

			lock (clientSubscriptions)
			{
				// Invalid entries are copied to an array first, then each yields a new request
				// from its channel and device name; the old entries stay until a successful
				// response replaces them.
				foreach (SubscriptionRequest request in clientSubscriptions.Where(s => !s.IsValid).ToArray().Select(s => new SubscriptionRequest(s.Channel, s.DeviceName)))
				{
					Subscribe(request);
				}
			}
		}

		internal void InvalidateSubscriptions()
		{
			tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Invalidating subscriptions.");

			lock (clientSubscriptions)
			{
				foreach (ClientSubscription subscription in clientSubscriptions)
				{
					subscription.Invalidate();
				}
			}
		}

		/// <summary>
		/// Each supplied subscription replaces a matching entry in place or is appended.
		/// </summary>
		internal void HandleStoredSubscriptions(ClientSubscription[] subscriptions)
		{
			foreach (var subscription in subscriptions)
			{
				AddOrReplaceSubscription(subscription);
			}
		}

		private void ProcessSubscribeResponse(SubscriptionRequest request)
		{
			var channel = request.Channel;
			var deviceName = request.DeviceName;

			if (request.WasSuccessful)
			{
				// The request only reports success, so the subscription is read back from the
				// client by channel and device name; a null result records nothing.
				var subscription = Client.GetSubscription(channel, deviceName);

				if (subscription != null)
				{
					tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Successfully subscribed to device channel ({0} {1})", request.DeviceName, request.Channel);

					// Only a warning: this subscription is still recorded, but later Subscribe
					// calls will return false.
					if (MaxSubscriptionsReached)
					{
						tracer.TraceEvent(TraceEventType.Warning, (int)TracingEvent.Miscellaneous, "ProcessSubscribeResponse({0}): maximum number of subscriptions has now been reached.", request);
					}

					AddOrReplaceSubscription(subscription);
				}
				else
				{
					tracer.TraceEvent(TraceEventType.Error, (int)TracingEvent.Miscellaneous, "ProcessSubscribeResponse({0}): request succeeded but subscription could not be retrieved.", request);
				}
			}
			else if (request.ResponseCount < maxFailedResponses)
			{
				tracer.TraceEvent(TraceEventType.Warning, (int)TracingEvent.Miscellaneous, "ProcessSubscribeResponse({0}): request failed ({1}), resubmitting ({2})", request, request.ResultString, request.ResponseCount);
				// Example: a failure with ResponseCount 3 is reset and resent as a retry; one with
				// ResponseCount 10 takes the final branch. The same request object is reused, so
				// no handler is attached again.
				request.ResetForResubmission();
				Client.RequestSubscribe(request, isRetry: true);
			}
			else
			{
				tracer.TraceEvent(TraceEventType.Error, (int)TracingEvent.Miscellaneous, "ProcessSubscribeResponse({0}): request failed ({1}), not resubmitting ({2})", request, request.ResultString, request.ResponseCount);
			}
		}

		private void ProcessUnsubscribeResponse(SubscriptionRequest request)
		{
			var channel = request.Channel;
			var deviceName = request.DeviceName;

			if (request.WasSuccessful)
			{
				// Mirrors the subscribe path: a null lookup after success leaves the list
				// unchanged and is logged as an error.
				var subscription = Client.GetSubscription(channel, deviceName);

				if (subscription != null)
				{
					tracer.TraceEvent(TraceEventType.Verbose, (int)TracingEvent.Miscellaneous, "Successfully unsubscribed from device channel ({0} {1})", request.DeviceName, request.Channel);

					RemoveSubscription(subscription);
				}
				else
				{
					tracer.TraceEvent(TraceEventType.Error, (int)TracingEvent.Miscellaneous, "ProcessUnsubscribeResponse({0}): request succeeded but subscription could not be retrieved.", request);
				}
			}
			else if (request.ResponseCount < maxFailedResponses)
			{
				tracer.TraceEvent(TraceEventType.Warning, (int)TracingEvent.Miscellaneous, "ProcessUnsubscribeResponse({0}): request failed ({1}), resubmitting ({2})", request, request.ResultString, request.ResponseCount);
				request.ResetForResubmission();
				Client.RequestUnsubscribe(request, isRetry: true);
			}
			else
			{
				tracer.TraceEvent(TraceEventType.Error, (int)TracingEvent.Miscellaneous, "ProcessUnsubscribeResponse({0}): request failed ({1}), not resubmitting ({2})", request, request.ResultString, request.ResponseCount);
			}
		}

		private void AddOrReplaceSubscription(ClientSubscription subscription)
		{
			lock (clientSubscriptions)
			{
				// Keeps the old entry's position. Example: list [A, B, C] and a new B2 matching B:
				// index 1, then [A, C], then [A, B2, C].
				var oldSubscription = clientSubscriptions.FirstOrDefault(subscription.Matches);
				if (oldSubscription == null)
				{
					clientSubscriptions.Add(subscription);
				}
				else
				{
					int index = clientSubscriptions.IndexOf(oldSubscription);
					clientSubscriptions.Remove(oldSubscription);
					clientSubscriptions.Insert(index, subscription);
				}
			}
		}

		/// <summary>
		/// Invalidates the entry found in the list, not the argument; since it has been removed,
		/// RemakeInvalidatedSubscriptions will not resubscribe it. No match means no change.
		/// </summary>
		private void RemoveSubscription(ClientSubscription subscription)
		{
			lock (clientSubscriptions)
			{
				var oldSubscription = clientSubscriptions.FirstOrDefault(s => s.Matches(subscription));
				if (oldSubscription != null)
				{
					clientSubscriptions.Remove(oldSubscription);
					oldSubscription.Invalidate();
				}
			}
		}
	}
}
