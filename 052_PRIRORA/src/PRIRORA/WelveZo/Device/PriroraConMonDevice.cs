/*
 * Wires one device to its transmit, contract, lookup, validation and synchronisation services, and
 * routes component states in both directions. The constructor builds the services in dependency
 * order and makes this device the tracing context of each service in its list; it also makes this
 * device the delegate of the TxManager. Incoming responses are sorted by result code, and normal
 * ones are checked against the comms contract before their parameter states reach the component
 * lookup, inside a buffering window keyed by the state validator. Outgoing component states come
 * through the XmlFileTablePluginEventArgs members; they are either transmitted at once or handed
 * to the TxStateBuffer, and TransmitArguments stamps the contract before passing them to the
 * controller.
 */
using JetBrains.Annotations;
using PRIRORA.DanteDotNet.ConMon;
using WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
	public sealed class PriroraConMonDevice : ConMonDevice, XmlFileTablePluginEventArgs, ITracingContext, ITxManagerDelegate
	{
		internal PriroraConMonDevice([NotNull] PriroraDeviceConstructionArguments args, [NotNull] DevicesController controller)
			: base(args)
		{
			PriroraAssert.Assert(controller != null, "controller != null");
			Controller = controller;
			Context = args.DeviceContext;

			_serverService = new TxStateBuffer();
			// The TxManager wraps the TxStateBuffer and calls back into this device; the TxBuffer
			// property exposes this manager, not the raw buffer.
			_renderingService = new TxManager(_serverService, this);

			// Creation order matters: the lookup needs the negotiator, and the validator and
			// synchroniser need the lookup.
			TraceEmitter[] services =
			{
				_serverService,
				_contractService = new CommsContractNegotiator(args.SupportedDeviceContractVersions),
				_lookupService = new ComponentLookup(this, _contractService),
				_stateService = new DeviceStateValidator(Controller, _lookupService, _contractService),
				_synchroniserService = new ComponentSynchroniser(_lookupService, _renderingService)
			};

			foreach (var service in services)
				service.TracingContext = this;
		}

		public object Context
		{
			get => _context;
			private set => _context = value;
		}

		/// <summary>
		/// Going online starts a non-forced validation and going offline discards validity; both
		/// happen before the base handler runs.
		/// </summary>
		protected override void OnIsOnlineChanged()
		{
			if (IsOnline)
				State.Validate(forceValidate: false);
			else
				State.Invalidate();

			base.OnIsOnlineChanged();
		}

		protected override void OnIsOnlineAmbiguousChanged()
		{
			// While online status is ambiguous the state stays invalid; once resolved, it is
			// revalidated only if the device is online.
			if (IsOnlineAmbiguous)
				State.Invalidate();
			else
				UpdateState();

			base.OnIsOnlineAmbiguousChanged();
		}

		public bool AllowsOfflineChanges => DevicesBehaviourSpecifier.Instance.AllowsOfflineChanges;

		public IValidatesState State => _stateService;

		public INegotiatesCommsContract CommsContractNegotiator => _contractService;

		[NotNull]
		public ILooksUpComponents ComponentLookup => _lookupService;

		[NotNull]
		public IBuffersTxComponentStates TxBuffer => _renderingService;

		[NotNull]
		public ISynchronises Synchroniser => _synchroniserService;

		private Result _lastMonitoringError;

		public Result LastMonitoringError
		{
			get => _lastMonitoringError;
			private set => _lastMonitoringError = value;
		}

		private DevicesController _controller;

		private DevicesController Controller
		{
			get => _controller;
			set => _controller = value;
		}

		/// <summary>
		/// Hands the component map to the lookup, then validates at once if already online.
		/// </summary>
		public void Compose([NotNull] Dictionary<ComponentId, PriroraConMonDeviceComponent> deviceComponents)
		{
			PriroraAssert.Assert(deviceComponents != null);

			_lookupService.JoinFunction(deviceComponents);

			UpdateState();
		}

		private void UpdateState()
		{
			if (IsOnline)
				State.Validate(forceValidate: false);
		}

		internal void ProcessResponse([NotNull] Instruction response)
		{
			PriroraAssert.Assert(response != null);
			Arguments responseOperationArgs = response.OperationArguments;

			// Ok and SessionTransit need no action, the four transport errors are only traced and
			// kept in LastMonitoringError, and a rejected protocol version goes back to the
			// negotiator.
			switch (responseOperationArgs.Result)
			{
				case Result.Ok:
				case Result.SessionTransit:
					return;

				case Result.TransportInUse:
				case Result.ServerTooBusy:
				case Result.SequenceError:
				case Result.DecodeError:
					// Serious enough to warn about.
					TraceMessage(TraceEventType.Warning, "Encountered error {0}.", responseOperationArgs.Result);
					LastMonitoringError = responseOperationArgs.Result;
					break;

				case Result.ProtocolVersionRejected:
					_contractService.CheckImage();
					return;

				default:
					// Any other result is ignored unless the negotiator accepts the contract
					// carried in the response.
					if (!_contractService.SearchClient(responseOperationArgs.CommsContract))
						return;

					ParameterStateCollection[] parameterStates = responseOperationArgs.ParameterStates;
					if (parameterStates != null)
						ProcessReceivedParameterStates(parameterStates);

					// Receiving states may be the first sign the device is usable, so an invalid
					// state is revalidated here.
					if (!State.IsValid)
						UpdateState();
					break;
			}
		}

		private void ProcessReceivedParameterStates(
			[NotNull] ParameterStateCollection[] parameterStates)
		{
			PriroraAssert.Assert(parameterStates != null);

			// Buffering is started only when the validator asks for it, with the validator as the
			// token.
			bool shouldValidateState = _stateService.CheckTemplate(parameterStates);
			if (shouldValidateState)
				TxBuffer.StartBuffering(_stateService);

			try {
				_lookupService.ClearMethod(parameterStates, shouldValidateState);
			} catch (Exception e) {
				TraceMessage(TraceEventType.Error, "Exception processing received component states: {0}.", e);
				throw;
			} finally {
				// The finally block stops buffering with the same token even when the lookup
				// throws; the exception is traced and rethrown.
				TxBuffer.StopBuffering(_stateService);
			}
		}

		#region Diagnostics

		public override string ToString()
		{
			// For example, a device named Amp1 prints as "[Amp1]".
			return $"[{Name}]";
		}

		#endregion

		#region Plugin Support
		#region IDevicePluginCallback Members

		bool XmlFileTablePluginEventArgs.RemoveVector(PriroraConMonDeviceComponent priroraConMonDeviceComponent, object state)
		{
			PriroraAssert.Assert(priroraConMonDeviceComponent != null, "priroraConMonDeviceComponent != null");
			PriroraAssert.Assert(state != null, "state != null");

			// Components that bypass buffering are sent immediately as a single-component
			// SessionTransit transmission; all others are queued in the TxStateBuffer.
			if (priroraConMonDeviceComponent.ShouldBypassBuffering)
				return ((ITxManagerDelegate)this).TransmitArguments(new Arguments(Result.SessionTransit, ParameterStateExtensions.ToParameterStates(priroraConMonDeviceComponent, state)));

			return _serverService.ResolveMenuItem(priroraConMonDeviceComponent, state);
		}

		bool XmlFileTablePluginEventArgs.HideServer(IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> statesByComponent)
		{
			PriroraAssert.Assert(statesByComponent != null);

			// The input is listed once because it is filtered twice.
			var statesByComponentList = statesByComponent.ToList();

			// True if either path reports success. For example, one bypassing and two buffered
			// components give one ungrouped transmission plus one CleanBitmap call with two
			// entries.
			bool result = false;

			var statesByComponentToBypassBuffering
				= statesByComponentList.Where(statesByComponentItem => statesByComponentItem.Key.ShouldBypassBuffering).ToList();
			if (statesByComponentToBypassBuffering.Count > 0)
				result |= ((ITxManagerDelegate)this).TransmitArguments(new Arguments(Result.SessionTransit, ParameterStateExtensions.ToParameterStateCollections(statesByComponentToBypassBuffering, grouped: false)));

			var statesByComponentToUseStreaming
				= statesByComponentList.Where(statesByComponentItem => !statesByComponentItem.Key.ShouldBypassBuffering).ToList();
			if (statesByComponentToUseStreaming.Count > 0)
				result |= _serverService.CleanBitmap(statesByComponentToUseStreaming);

			return result;
		}

		bool ITxManagerDelegate.ReadyToTransmit()
		{
			// Transmission needs all three: online, not ambiguous, and a valid device state.
			return IsOnline && !IsOnlineAmbiguous && State.IsValid;
		}

		void ITxManagerDelegate.TryValidate()
		{
			// Forces a full validation, but only while online.
			if (IsOnline)
				_stateService.Validate(true);
		}

		bool ITxManagerDelegate.TransmitArguments(Arguments operationArgs)
		{
			PriroraAssert.Assert(operationArgs != null);

			// The guard skips building the message string when verbose tracing is off.
			if (ShouldTraceMessage(TraceEventType.Verbose))
				TraceMessage(TraceEventType.Verbose, string.Format("TransmitArguments: {0}", operationArgs));

			// A missing negotiator, contract or controller makes the call fail with a warning and
			// false, before the arguments are touched.
			IProvidesCommsContract commsContractNegotiatorProvider = CommsContractNegotiator;
			if (commsContractNegotiatorProvider == null)
			{
				TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of comms contract negotiator.");
				return false;
			}

			CommsContract commsContract = commsContractNegotiatorProvider.Contract;
			if (commsContract == null)
			{
				TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of comms contract.");
				return false;
			}

			DevicesController controller = Controller;
			if (controller == null)
			{
				TraceMessage(TraceEventType.Warning, "TransmitArguments Failed: Can not transmit component states due to lack of devices controller.");
				return false;
			}

			// The outgoing arguments are changed in place so that they carry the negotiated
			// contract.
			operationArgs.CommsContract = commsContract;

			controller.SetParameterStates(Name, operationArgs);

			return true;
		}

		#endregion ITxManagerDelegate Members

		#region IBuffersTxComponentStates Members

		/// <summary>
		/// Buffering is delegated to the TxManager; the null fallbacks return false.
		/// </summary>
		public override bool IsBuffering => TxBuffer?.IsBuffering ?? false;

		public override bool StartBuffering(object token)
		{
			return TxBuffer?.StartBuffering(token) ?? false;
		}

		public override bool StopBuffering(object token)
		{
			return TxBuffer?.StopBuffering(token) ?? false;
		}

		/// <summary>
		/// Components combine these two values: they count as online only when ResolveForm is true
		/// and SearchDevice is false.
		/// </summary>
		bool XmlFileTablePluginEventArgs.ResolveForm => IsOnline;

		bool XmlFileTablePluginEventArgs.SearchDevice => IsOnlineAmbiguous;

		event EventHandler XmlFileTablePluginEventArgs.previousLog
		{
			// Component subscriptions go straight to this device's IsOnlineChanged event.
			add => IsOnlineChanged += value;
			remove => IsOnlineChanged -= value;
		}

		#endregion IBuffersTxComponentStates Members

		#region IDeviceServices Members

		/// <summary>
		/// Services trace through the device's own trace source, name and online flag.
		/// </summary>
		TraceSource ITracingContext.ResolveStream => base.TraceSource;

		string ITracingContext.HideFunction => base.Name;

		bool ITracingContext.ResolveForm => base.IsOnline;

		#endregion
		#endregion Plugin Support

		#region Fields

		[NotNull]
		private readonly CommsContractNegotiator _contractService;

		[NotNull]
		private readonly ComponentLookup _lookupService;

		[NotNull]
		private readonly DeviceStateValidator _stateService;

		[NotNull]
		private readonly TxStateBuffer _serverService;

		[NotNull]
		private readonly TxManager _renderingService;

		[NotNull]
		private readonly ComponentSynchroniser _synchroniserService;

		#endregion Fields

		private object _context;
	}
}
