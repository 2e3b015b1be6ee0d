/*
 * Routes incoming DAW control messages for one network port to callbacks registered per message
 * and per port channel. Registration and dispatch share a two-level map guarded by a single lock.
 * Dispatch copies the matching list under that lock and runs the callbacks after releasing it.
 * Each callback's port behaviour, or the caller's default when the callback has none, decides when
 * it runs. It either runs at once, or only after the DAW's first port fans the value out to every
 * sibling handler through the port manager.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{

	public class
		CallbackDawActionHandler :
			IDawActionHandler
	{

		#region Constructors

		public
			CallbackDawActionHandler(
				IManagesDawPorts dawPortManager,
				int portNum)
		{
			// Only port numbers inside the BccTransportSocket range reported by
			// AssignerRegularityHelper pass this check.
			UtilsLib.PriroraAssert
				.Assert(
					portNum >= NetworkTypes.AssignerRegularityHelper.Min(NetworkTypes.AssignerRegularity.BccTransportSocket)
					&& portNum <= NetworkTypes.AssignerRegularityHelper.Max(NetworkTypes.AssignerRegularity.BccTransportSocket),
					$"DawControlActionHandler: You must provide a valid port number. {portNum} is out-of-range.");

			this.portNum = portNum;
			this.dawPortManager = dawPortManager;
		}

		#endregion

		#region Fields

		static readonly
			SeverityTraceSource
				trace
				=
				new
					SeverityTraceSource(
						"CallbackDawActionHandler",
						SourceLevels.Information);

		readonly
			int
				portNum;

		readonly
			IManagesDawPorts
				dawPortManager;

		/// <summary>
		/// The outer key is the message and the inner key is the port channel. Each list keeps
		/// callbacks in registration order and allows duplicates, so the same delegate registered
		/// twice runs twice.
		/// </summary>
		readonly
			Dictionary<DawControlMessage, Dictionary<int, List<RegisteredCallback>>>
				callbacksByMessage
				=
				new
					Dictionary
						<DawControlMessage, Dictionary<int, List<RegisteredCallback>>>
						();

		readonly
			object
				callbacksLock
				=
				new
					object();

		#endregion


		#region Delegates

		public delegate void
			ValueCallback(DawControlValue value);

		public delegate void
			PortChanValueCallback(
				int port,
				int portChan,
				DawControlValue value);

		#endregion

		#region Callback Registration

		public void
			RegisterCallback(
				DawControlMessage msg,
				int portChan,
				ValueCallback valueCallback,
				IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
		{
			// The adapter captures the single-argument callback and drops the port and port
			// channel when invoked, which lets it sit in the same list as full callbacks.
			ValueCallbackAdapter data =
				new
					ValueCallbackAdapter
						{
							valueCallback = valueCallback
						};

			this
				.RegisterCallback(
					msg,
					portChan,
					data.InvokeValueCallback,
					incomingMessagePortBehaviour);
		}

		public void
			RegisterCallback(
				DawControlMessage msg,
				int portChan,
				PortChanValueCallback portChanValueCallback,
				IncomingMessagePortBehaviour? incomingMessagePortBehaviour)
		{
			lock (
				this.callbacksLock)
			{
				Dictionary<int, List<RegisteredCallback>> channelLookup;
				// Both map levels are created lazily on the first registration for a message and
				// channel, all under callbacksLock, so concurrent registrations and dispatches see
				// a consistent map.
				if (!this.callbacksByMessage.TryGetValue(
					msg,
					out channelLookup))
				{
					channelLookup = new Dictionary<int, List<RegisteredCallback>>();
					this.callbacksByMessage[msg] = channelLookup;
				}

				List<RegisteredCallback> handlers;
				if (!channelLookup.TryGetValue(
					portChan,
					out handlers))
				{
					handlers = new List<RegisteredCallback>();
					channelLookup.Add(
						portChan,
						handlers);
				}

				RegisteredCallback data =
					new
						RegisteredCallback
						{
							// A null behaviour is stored as null and resolved against the caller's
							// ifMultiPort only at dispatch time.
							incomingMessagePortBehaviour = incomingMessagePortBehaviour,
							portChanValueCallback = portChanValueCallback
						};

				handlers.Add(
					data);
			}
		}

		#endregion

		#region IDawActionHandler (public implementation)

		/// <summary>
		/// Outside callers always enter with isAutoAcrossPortLookedUp true; only the fan-out below
		/// passes false.
		/// </summary>
		void
			IDawActionHandler
				.ExecuteAction(
					DawControlMessage msg,
					int portChan,
					DawControlValue value,
					IncomingMessagePortBehaviour ifMultiPort)
			=>
			this
				.ExecuteActionAcrossPorts(
					msg,
					portChan,
					value,
					ifMultiPort,
					true);
		#endregion

		#region Core Implementation

		void
			ExecuteActionAcrossPorts(
				DawControlMessage msg,
				int portChan,
				DawControlValue value,
				IncomingMessagePortBehaviour ifMultiPort,
				bool isAutoAcrossPortLookedUp)
		{
			RegisteredCallback [] handlersSnapshot = null;

			lock (this.callbacksLock)
			{
				if (this.callbacksByMessage.TryGetValue(
					msg,
					out Dictionary<int, List<RegisteredCallback>> channelLookup))
				{
					if (channelLookup.TryGetValue(
						portChan,
						out List<RegisteredCallback> handlers))
					{
						// Copying to an array lets the callbacks run outside the lock, and lets
						// them register further callbacks without invalidating the loop below. A
						// missing port channel is logged as an error, but a missing message is
						// logged only as verbose.
						handlersSnapshot = handlers.ToArray();
					}
					else
					{
						((TraceSource)trace).TraceEvent(
							TraceEventType.Error,
							0,
							"No registered handler for portChan {0} for msg {1} on port {2}.",
							portChan,
							msg,
							this.portNum);
					}
				}
				else
				{
					((TraceSource)trace).TraceEvent(
						TraceEventType.Verbose,
						0,
						"No registered handler(s) for msg {0} on port {1}.",
						msg,
						this.portNum);
				}
			}

			if (handlersSnapshot != null)
			{
				IReadOnlyList<int> foundLookupPorts = null;

				foreach (RegisteredCallback d in handlersSnapshot)
				{
					IncomingMessagePortBehaviour mpol = d.incomingMessagePortBehaviour ?? ifMultiPort;

					// A behaviour value that matches neither case below is skipped, and its
					// callback does not run.
					switch (mpol)
					{
						case IncomingMessagePortBehaviour.StraightThrough:
							// StraightThrough callbacks run only on the first pass, so they do not
							// run again when a value is forwarded between ports.
							if (isAutoAcrossPortLookedUp)
							{
								d.portChanValueCallback(
									this.portNum,
									portChan,
									value);
							}
							break;

						case IncomingMessagePortBehaviour.FirstPortUpdatesAll:
							if (isAutoAcrossPortLookedUp)
							{
								IReadOnlyList<int> lookupPorts =
									this.dawPortManager.GetAllPortsOnSameDawAsPort(this.portNum);

								// Only the DAW's first port may fan out. For example, suppose
								// ports 5, 6 and 7 share a DAW. A value arriving on 5 is forwarded
								// to 5, 6 and 7 with the flag false, and each port runs its
								// FirstPortUpdatesAll callbacks there with its own port number. A
								// value arriving on 6 is dropped for those callbacks, although its
								// StraightThrough callbacks still ran.
								if (this.portNum == lookupPorts[0])
								{
									foundLookupPorts = lookupPorts;
								}
								else
								{
									trace
										.TraceEvent(
											TraceEventType.Information,
											"Received value for msg {0} on port {1}, but rejecting as that is not DAW's first port.",
											msg,
											this.portNum);
								}
							}
							else
							{
								d
									.portChanValueCallback(
										this.portNum,
										portChan,
										value);
							}

							break;
					}
				}

				// The fan-out happens once per call, however many callbacks asked for it. The list
				// includes this port itself, so its own FirstPortUpdatesAll callbacks run on the
				// recursive pass. Ports whose handler lookup returns null are skipped.
				if (foundLookupPorts != null && isAutoAcrossPortLookedUp)
				{
					trace
						.TraceEvent(
							TraceEventType.Verbose,
							"ExecuteActionAcrossPorts for msg {0} calling all ports on DAW from update on port {1}.",
							msg,
							this.portNum);

					foreach (int sisterPort in foundLookupPorts)
					{
						CallbackDawActionHandler portHandler =
							this.dawPortManager.GetDawActionHandler(sisterPort);

						if (portHandler != null)
						{
							portHandler
								.ExecuteActionAcrossPorts(
									msg,
									portChan,
									value,
									ifMultiPort,
									isAutoAcrossPortLookedUp: false);
						}
					}
				}
			}
		}

		#endregion

		private sealed class
			ValueCallbackAdapter
		{
			public ValueCallback valueCallback;

			internal void
				InvokeValueCallback(
					int port,
					int portChan,
					DawControlValue value) =>
				this
					.valueCallback(value);

		}

		private struct
			RegisteredCallback
		{
			public PortChanValueCallback portChanValueCallback;
			public IncomingMessagePortBehaviour? incomingMessagePortBehaviour;
		}
	}
}
