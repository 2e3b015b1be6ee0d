namespace WelveZo.Device
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Timers;
	using PRIRORA.WelveZo;
	using PRIRORA.WelveZo.Device;
	using PRIRORA.WelveZo.Implementation;
	using PRIRORA.UtilsLib;
	using Version = PRIRORA.WelveZo.Version;

	/// <summary>
	/// Encapsulates a Dante Device's data model state.
	/// Handles obtaining the initial bulk status of the device's PRIRORA ConMon parameters.
	/// </summary>
	internal sealed class DeviceState : TraceEmitter, IValidatesState
	{
		/// <summary>
		/// The delay is chosen between these bounds for each request and each retry.
		/// </summary>
		private const int MinimumRequestDelayMilliseconds = 1500;
		private const int MaximumRequestDelayMilliseconds = 6000;

		private readonly ExpBackoffThrottler requestExponentialBackoff = new ExpBackoffThrottler();

		private DevicesController devicesController;
		private DanteDevice device;
		private INegotiatesCommsContract negotiatesCommsContract;
		private bool isValid;
		private volatile bool isCheckingForBulkStatus;
		private bool forceValidateOnNextCheck;
		private bool isAborted;

		public event EventHandler IsValidChanged; // Should always subscribe, such as by DevicesState, to assist with revert behaviour.

		internal DeviceState(DevicesController devicesController, DanteDevice device, INegotiatesCommsContract negotiatesCommsContract)
		{
			PriroraAssert.Assert(devicesController != null);
			PriroraAssert.Assert(device != null);
			PriroraAssert.Assert(negotiatesCommsContract != null);

			this.devicesController = devicesController;
			this.device = device;
			this.negotiatesCommsContract = negotiatesCommsContract;

			negotiatesCommsContract.AgreementStatusChanged += this.OnAgreementStatusChanged;
		}

		public bool IsValid
		{
			get { return this.isValid; }
			private set
			{
				// The event is raised only when the value actually changes.
				if (this.isValid == value)
					return;

				this.isValid = value;

				this.OnIsValidChanged();
			}
		}

		public bool ValidationInProgress { get { return this.isCheckingForBulkStatus; } }

		/// <summary>
		/// Initiates full validation by checking for bulk status,
		/// and requesting the bulk status is requested after a random delay,
		/// unless device state has already been validated.
		/// </summary>
		/// <param name="forceValidate">Force validation now, regardless of whether previously validated.</param>
		/// <returns>True if requested, otherwise false.</returns>
		public bool Validate(bool forceValidate = false)
		{
			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Validate)}; Forced = {forceValidate}");

			if (this.IsAborted)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Validate)}: status aborted");

				return false;
			}

			// Returns true because the timer that is already pending will send the request, so a
			// second timer is not started.
			if (this.isCheckingForBulkStatus)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Validate)}: already awaiting BulkStatusResponse");

				return true;
			}

			// This is only a warning and validation still proceeds. The send step checks
			// composition again and stops if the device is still not composed.
			if (!this.device.IsComposed)
			{
				this.Trace(TraceEventType.Warning, $"{nameof(DeviceState)}.{nameof(Validate)}: device has not been composed yet, so can not validate.");
			}

			// An unforced call does nothing once the state is valid. Pass forceValidate to refresh
			// it.
			if (!forceValidate && this.IsValid)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Validate)}: state already valid.");

				return false;
			}

			this.ScheduleBulkStatusRequest(forceValidate);

			return true;
		}

		public bool Invalidate()
		{
			if (!this.IsValid)
				return false;

			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Invalidate)}.");

			// Clearing the flag lets the next Validate schedule a new request. A timer already
			// pending still fires and may send as well.
			this.IsValid = false;

			// Can't cancel as this request might be responsible for more than one control (UI) context.
			this.isCheckingForBulkStatus = false;

			return true;
		}

		void OnIsValidChanged()
		{
			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(OnIsValidChanged)}: {{0}}.", this.IsValid);

			this.IsValidChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool IsAborted { get { return this.isAborted; } private set { this.isAborted = value; } }

		/// <summary>
		/// Abort this DeviceState.
		/// </summary>
		void Abort()
		{
			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Abort)}.");

			if (this.IsAborted)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(Abort)}: status already aborted.");

				return;
			}

			// Can't cancel as this request might be responsible for more than one control (UI) context.
			this.isCheckingForBulkStatus = false;

			// Set before Invalidate so that listeners raised by IsValidChanged already see the
			// state as aborted.
			this.IsAborted = true;

			this.Invalidate();
		}

		/// <summary>
		/// Checks whether or not bulk status is present, i.e. whether it has arrived.
		/// </summary>
		internal bool CheckForBulkStatus(IEnumerable<ParameterStateCollection> parameterStateCollections)
		{
			PriroraAssert.Assert(parameterStateCollections != null);

			if (this.IsAborted)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(CheckForBulkStatus)}: status aborted.");

				return false;
			}

			// True if any collection in the batch is a bulk status, even if others are not.
			bool isBulkStatus = parameterStateCollections.Select(x => x.ParameterId).Any(x => x == ParameterId.BulkStatus);

			if (!isBulkStatus)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(CheckForBulkStatus)}: no bulk statuses.");

				return false;
			}

			// We now know that we received at least one bulk status response.

			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(CheckForBulkStatus)}: received bulk status.");

			// A reply that arrives while the device is offline is ignored and leaves both flags
			// set. The pending retry then sees the device offline and stops the loop.
			if (!this.TracingContext.DeviceIsOnline)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(CheckForBulkStatus)}: device offline; ignoring.");

				return false;
			}

			// Only an accepted reply clears the force flag, so forced retries continue until one
			// arrives.
			this.forceValidateOnNextCheck = false;
			this.isCheckingForBulkStatus = false;

			// Repeat replies return true without raising IsValidChanged or logging again.
			if (this.IsValid)
				return true;

			this.IsValid = true;

			this.LogInitialBulkStatus();

			return true;
		}

		void LogInitialBulkStatus()
		{
			object remoteParty = this.negotiatesCommsContract?.Contract ?? (object)"contract unknown";

			this.Trace(TraceEventType.Verbose, "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).", this.DeviceFriendlyName, remoteParty);
		}

		/// <summary>
		/// Schedules an PRIRORA ConMon Bulk Status Request after a randomised delay.
		/// </summary>
		/// <param name="forceValidate">If true then always request bulk status on the next check, regardless.</param>
		void ScheduleBulkStatusRequest(bool forceValidate = false)
		{
			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(ScheduleBulkStatusRequest)}.");

			// Prevents endless subsequent checks, whilst surpressing requests if the device is still offline.
			this.isCheckingForBulkStatus = true;
			// OR-ing keeps a forced request from being lost when a later unforced schedule (such
			// as the retry) runs before the reply. It is cleared only when a bulk status reply is
			// accepted.
			this.forceValidateOnNextCheck |= forceValidate;

			// Grants a random delay before requesting validation so a thundering herd of requests is avoided when multiple Dante devices appear simultaneously.
			var randomDelayTimer = new Timer(DevicesController.GenerateRandomisedRequestDelayMilliseconds(MinimumRequestDelayMilliseconds, MaximumRequestDelayMilliseconds));
			randomDelayTimer.Elapsed += this.BulkStatusRequestDelayTimer_Elapsed;
			randomDelayTimer.Start();
		}

		private void BulkStatusRequestDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				ThreadManager.AddAndSetDebugName(nameof(BulkStatusRequestDelayTimer_Elapsed));
				var timer = (Timer)sender;
				// Each schedule creates its own timer. System.Timers.Timer repeats by default, so
				// it is unhooked, stopped and disposed on the first tick to make it fire once.
				timer.Elapsed -= this.BulkStatusRequestDelayTimer_Elapsed;
				timer.Stop();
				timer.Dispose();

				// The flag records whether another timer is pending. A false result ends the loop,
				// which lets a later Validate call schedule a fresh request.
				this.isCheckingForBulkStatus = this.SendBulkStatusRequestIfRequired();
			}
			catch (Exception x)
			{
				// On failure the flag is cleared so a later Validate can start again. The
				// exception is rethrown only when the process is configured to terminate on
				// unhandled exceptions.
				this.isCheckingForBulkStatus = false;
				this.Trace(TraceEventType.Error, $"{nameof(BulkStatusRequestDelayTimer_Elapsed)} failed with {{0}}", x);

				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Performs the deferred bulk status request initiated with a randomised delay
		/// (see <see cref="ScheduleBulkStatusRequest"/>).
		/// </summary>
		private bool SendBulkStatusRequestIfRequired()
		{
			TracingContext context = this.TracingContext;

			if (context == null)
				return false;

			if (!context.DeviceIsOnline)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(SendBulkStatusRequestIfRequired)}: device is offline; aborting bulk status request.");

				return false;
			}

			var device = this.device;

			if (device == null)
				return false;

			if (!device.IsComposed)
			{
				this.Trace(TraceEventType.Warning, $"{nameof(DeviceState)}.{nameof(SendBulkStatusRequestIfRequired)}: device is not composed.");

				return false;
			}

			if (!this.forceValidateOnNextCheck && this.IsValid)
			{
				this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(SendBulkStatusRequestIfRequired)}: state already validated.");

				return false;
			}

			this.Trace(TraceEventType.Verbose, $"{nameof(DeviceState)}.{nameof(SendBulkStatusRequestIfRequired)}: sending bulk status request.");

			var devicesController = this.devicesController;

			if (devicesController == null)
				return false;

			var negotiatesCommsContract = this.negotiatesCommsContract;

			if (negotiatesCommsContract == null)
				return false;

			// A null contract (after disconnection, or once the first reply has cleared the
			// provisional contract) stops further requests.
			var commsContract = negotiatesCommsContract.Contract;

			if (commsContract == null)
			{
				this.Trace(TraceEventType.Warning, $"{nameof(DeviceState)}.{nameof(SendBulkStatusRequestIfRequired)}: no comms contract.");

				return false;
			}

			// The throttler only limits how often the request is traced. The request itself is
			// sent on every tick whether or not throttling applies.
			if (this.requestExponentialBackoff.ShouldThrottle() == false)
			{
				if (this.IsValid)
				{
					this.Trace(TraceEventType.Verbose, "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", this.DeviceFriendlyName, commsContract);
				}
				else
				{
					this.Trace(TraceEventType.Verbose, "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", this.DeviceFriendlyName, commsContract);
				}
			}

			devicesController.RequestBulkStatus(context.ProtocolConfiguration, commsContract);

			// Rescheduling after every send makes this a retry loop: another randomised delay
			// follows, and the loop ends only when a later tick finds the state valid (set by
			// CheckForBulkStatus), the device offline or uncomposed, or no contract.
			this.ScheduleBulkStatusRequest();

			return true;
		}

		private void OnAgreementStatusChanged(object sender, EventArgs e)
		{
			var negotiatesCommsContract = (INegotiatesCommsContract)sender;
			// A failed agreement is terminal for the negotiator, so the device state is aborted
			// permanently. Nothing resets IsAborted to false.
			if (negotiatesCommsContract.AgreementStatus == AgreementStatus.Failed)
				this.Abort();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Subscribers are dropped first so that teardown raises no further
					// notifications.
					this.IsValidChanged = null;
					if (this.negotiatesCommsContract != null)
					{
						this.negotiatesCommsContract.AgreementStatusChanged -= this.OnAgreementStatusChanged;
					}

					this.devicesController = null;
					this.device = null;
					this.negotiatesCommsContract = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}

	/// <summary>
	/// Encapsulates the negotiated contract with a Dante device.
	///
	/// Can inform whether or not the device provides sufficient functionality to be controlled.
	///
	/// Can provide a provisional comms contract for requests before formal agreement has been reached; see <see cref="ProvisionalContractForRequests"/>.
	/// </summary>
	internal sealed class CommsContractNegotiator : TraceEmitter, INegotiatesCommsContract, IProvidesCommsContract
	{
		public CommsContract Contract { get { return this.provisionalContract; } private set { this.provisionalContract = value; this.Trace(TraceEventType.Verbose, "Changed to provisional contract {0}.", this.provisionalContract ?? (object)"none"); } }
		public CommsContract ReceivedContract { get { return this.receivedContract; } private set { if (value.Equals(this.receivedContract)) return; this.receivedContract = value; } }

		private static readonly Version PreProtocolDeviceContractVersion = Version.None;

		private static readonly CommsContract DefaultCommsContract = CommsContract.BuildWithLowestSupportedProtocolVersion(PreProtocolDeviceContractVersion);

		CommsContract IProvidesCommsContract.Contract
		{
			get
			{
				switch (this.AgreementStatus)
				{
					case AgreementStatus.Pending:
						return this.Contract;
					case AgreementStatus.Agreed:
						return this.ReceivedContract;
					case AgreementStatus.Failed:
						return null;
					// Any status other than Pending, Agreed or Failed is unexpected and throws.
					default:
						// Not foreseen.
						throw new NotSupportedException();
				}
			}
		}

		public CommsContract ProvisionalContractForRequests
		{
			get
			{
				// An empty set means the device predates the protocol, so the fixed default
				// contract built on Version.None is used.
				if (this.supportedDeviceContractVersions.Count == 0)
				{
					// Assume that the device is pre-protocol production code
					return CommsContractNegotiator.DefaultCommsContract;
				}

				// The lowest supported device contract version is used, so {2, 3} yields a
				// contract built on version 2.
				return CommsContract.BuildWithLowestSupportedProtocolVersion(this.supportedDeviceContractVersions.OrderBy(x => x).First());
			}
		}

		/// <summary>
		/// The change handler and event run only on an actual status change.
		/// </summary>
		public AgreementStatus AgreementStatus { get { return this.agreementStatus; } private set { if (this.agreementStatus == value) return; this.agreementStatus = value; this.OnAgreementStatusChanged(); } }

		private void OnAgreementStatusChanged()
		{
			switch (this.AgreementStatus)
			{
				case AgreementStatus.Agreed:
					this.Trace(TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", this.DeviceFriendlyName, this.ReceivedContract);
					break;
				case AgreementStatus.Failed:
					this.Trace(TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", this.DeviceFriendlyName, this.ReceivedContract ?? (object)"none", this.supportedDeviceContractVersions.Count > 0 ? this.supportedDeviceContractVersions.AsString(false, false, ",") : "(none specified)", this.Contract ?? (object)"none");
					break;
				case AgreementStatus.Pending:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			this.OnAgreementStatusChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Returns a copy, so callers cannot alter the set used for agreement.
		/// </summary>
		public HashSet<Version> SupportedDeviceContractVersions { get { return new HashSet<Version>(this.supportedDeviceContractVersions); } }

		private readonly HashSet<Version> supportedDeviceContractVersions;

		private CommsContract provisionalContract;

		private CommsContract receivedContract;

		private AgreementStatus agreementStatus;

		public event EventHandler AgreementStatusChanged;

		public CommsContractNegotiator(HashSet<Version> supportedDeviceContractVersions)
		{
			// The caller's set is copied, so later changes to it do not affect negotiation.
			this.supportedDeviceContractVersions = new HashSet<Version>(supportedDeviceContractVersions);
			// Until a contract is received, requests use the provisional contract derived from the
			// supported versions.
			this.Contract = this.ProvisionalContractForRequests;
		}

		/// <summary>
		/// Disconnection of the contract means communication can not be attempted, because doing so would fatally cause mismatching state information.
		/// </summary>
		public bool Disconnect()
		{
			if (this.AgreementStatus == AgreementStatus.Failed)
			{
				return false;
			}

			// The status is set before the contract is cleared, so handlers of the status change
			// still see the last provisional contract in the failure trace.
			this.AgreementStatus = AgreementStatus.Failed;
			this.Contract = null;

			return true;
		}

		/// <summary>
		/// Attempts to set the comms contract, being a mutually agreed combination of device contract version, protocol version and pre-protocol communications version.
		/// The device supports multiple device contract versions, and multiple protocol versions, so should receive this contract in the first response and agree to it.
		/// </summary>
		/// <param name="contract">The contract that has been received and is to be agreed.</param>
		/// <returns>True if contract created, or already created; otherwise false.</returns>
		public bool ReceiveAndAgreeContract(CommsContract contract)
		{
			// Failed is terminal. No path in this class moves the status out of Failed.
			if (this.AgreementStatus == AgreementStatus.Failed)
			{
				return false;
			}

			if (this.ReceivedContract == null)
			{
				return this.ReceiveContractFirstTime(contract);
			}

			// Only one contract is expected per device. A different contract after the first
			// disconnects, and every later call returns false.
			if (!contract.Equals(this.ReceivedContract))
			{
				// Devices should only enumerate one contract, so this should not happen.
				this.Trace(TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", ReceivedContract, contract);
				this.Disconnect();
			}

			// Check if it worked last time, or aborted when another contract changes
			return this.AgreementStatus == AgreementStatus.Agreed;
		}

		private bool ReceiveContractFirstTime(CommsContract contract)
		{
			this.ReceivedContract = contract;

			var contractAgreed = this.AgreeReceivedContract();

			return contractAgreed;
		}

		private bool AgreeReceivedContract()
		{
			try
			{
				if (this.IsReceivedContractSupported(this.ReceivedContract))
				{
					this.AgreementStatus = AgreementStatus.Agreed;

					return true;
				}

				this.AgreementStatus = AgreementStatus.Failed;
				return false;
			}
			finally
			{
				// The provisional contract is cleared after the first reply whatever the outcome.
				// From then on the IProvidesCommsContract view returns the received contract when
				// agreed, or null when failed.
				this.Contract = null;
			}
		}

		private bool IsReceivedContractSupported(CommsContract contract)
		{
			var latestSupportedProtocolVersion = ProtocolVersioning.HighestSupportedVersion;

			// A negative result means the device's protocol version is newer than the highest
			// supported one. Older or equal versions pass this check.
			if (latestSupportedProtocolVersion.CompareTo(contract.ProtocolVersion) < 0)
			{
				// Received contract uses a protocol version newer than the highest supported one.
				return false;
			}

			var receivedDeviceContractVersion = contract.DeviceContractVersion;

			// With no versions specified, only the pre-protocol version Version.None is accepted.
			// This matches ProvisionalContractForRequests.
			if (this.supportedDeviceContractVersions.Count == 0)
				return receivedDeviceContractVersion.Equals(PreProtocolDeviceContractVersion);

			return this.supportedDeviceContractVersions.Contains(receivedDeviceContractVersion);
		}

		private void OnAgreementStatusChanged(EventArgs e)
		{
			this.AgreementStatusChanged?.Invoke(this, e);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.AgreementStatusChanged = null;
					this.supportedDeviceContractVersions.Clear();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
