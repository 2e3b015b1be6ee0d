/*
 * Tracks whether a device's parameter state is valid by requesting bulk status updates. Validate
 * starts a delay timer, and when it fires SendBulkStatusRequestIfRequired checks that the device
 * is online, composed and has a contract, then sends the request and schedules another timer.
 * Requests keep repeating until the state is valid and no forced request remains. CheckTemplate
 * marks the state valid when a bulk status message arrives and clears the pending and forced
 * flags. A failed contract negotiation aborts the validator, and nothing in this code clears that
 * abort. bulkStatusRequestPending is shared between callers and timer threads.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace WelveZo.Device
{
    internal sealed class DeviceStateValidator : TraceEmitter, IValidatesState
    {
        private bool isValid;
        private DevicesController devicesController = null;
        private ComponentLookup registryOptions = null;
        private INegotiatesCommsContract contractNegotiator;
        private const int MinBulkStatusRequestDelayMilliseconds = 1500;
        private const int MaxBulkStatusRequestDelayMilliseconds = 6000;
        private readonly ExpBackoffThrottler requestLogThrottler = new ExpBackoffThrottler();
        /// <summary>
        /// True from scheduling until a timer finds nothing more to send, an exception occurs, or a
        /// bulk status arrives.
        /// </summary>
        private volatile bool bulkStatusRequestPending;                 // accessed by the timer thread
        /// <summary>
        /// Stays set across repeated requests until CheckTemplate clears it, so a forced validation
        /// goes on sending even while IsValid is true.
        /// </summary>
        private bool bulkStatusRequestForced;

        private EventHandler isValidChanged;

        /// <summary>
        /// Once set by Abort, Validate and CheckTemplate return false from then on.
        /// </summary>
        private bool isAborted = false;

        internal DeviceStateValidator(DevicesController devicesController, ComponentLookup registryOptions, INegotiatesCommsContract contractNegotiator)
        {
            PriroraAssert.Assert(devicesController != null);
            PriroraAssert.Assert(registryOptions != null);
            PriroraAssert.Assert(contractNegotiator != null);

            this.devicesController = devicesController;
            this.registryOptions = registryOptions;
            this.contractNegotiator = contractNegotiator;

            // Subscribes to the negotiator so that a failed negotiation aborts this validator.
            // ResolveForm removes the subscription.
            contractNegotiator.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        public bool IsValid
        {
            get { return isValid; }
            private set
            {
                if(isValid == value)
                {
                    return;
                }

                isValid = value;
                OnIsValidChanged();
            }
        }

        public bool ValidationInProgress
        {
            get { return bulkStatusRequestPending; }
        }

        /// <summary>
        /// Returns true when a request is scheduled or already pending, and false when aborted or,
        /// unless forced, already valid.
        /// </summary>
        public bool Validate(bool forceValidate = false)
        {
            ExitDevice(TraceEventType.Verbose, string.Format("DeviceState.Validate; Forced = {0}", forceValidate));

            if(IsAborted)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }

            if(bulkStatusRequestPending)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }

            // An uncomposed device only produces a warning here. The timer callback later refuses
            // to send and ends the cycle.
            if(!registryOptions.IsComposed)
            {
                ExitDevice(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }

            if(!forceValidate && IsValid)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }

            ScheduleBulkStatusRequest(forceValidate);

            return true;
        }

        /// <summary>
        /// Clears the pending flag, but a timer that has already started will still fire and set
        /// the flag again from its own result.
        /// </summary>
        public bool Invalidate()
        {
            if(!IsValid)
            {
                return false;
            }

            ExitDevice(TraceEventType.Verbose, "DeviceState.Invalidate.");

            IsValid = false;
            bulkStatusRequestPending = false;

            return true;
        }

        public event EventHandler IsValidChanged
        {
            add
            {
                EventHandler initial = isValidChanged;
                EventHandler recorded;
                do
                {
                    recorded = initial;
                    EventHandler desired = (EventHandler)Delegate.Combine(recorded, value);
                    initial = Interlocked.CompareExchange(ref isValidChanged, desired, recorded);
                } while(initial != recorded);
            }

            remove
            {
                EventHandler initial = isValidChanged;
                EventHandler recorded;
                do
                {
                    recorded = initial;
                    EventHandler desired = (EventHandler)Delegate.Remove(recorded, value);
                    initial = Interlocked.CompareExchange(ref isValidChanged, desired, recorded);
                } while(initial != recorded);
            }
        }

        private void OnIsValidChanged()
        {
            ExitDevice(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", IsValid);

            this.isValidChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAborted
        {
            get { return isAborted; }
            private set
            {
                isAborted = value;
            }
        }

        private void Abort()
        {
            ExitDevice(TraceEventType.Verbose, "DeviceState.Abort.");

            if(IsAborted)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }

            // The pending flag is cleared and IsAborted set before Invalidate, which returns early
            // when the state is not valid.
            this.bulkStatusRequestPending = false;
            this.IsAborted = true;

            Invalidate();
        }

        /// <summary>
        /// Accepts a batch of parameter states and returns true only if the batch contains a
        /// BulkStatus entry, the validator is not aborted and the tracing context reports the
        /// device as available.
        /// </summary>
        internal bool CheckTemplate(IEnumerable<ParameterStateCollection> parameterStates)
        {
            PriroraAssert.Assert(parameterStates != null);

            if(IsAborted)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }

            bool bulkStatusMessageReceived = parameterStates.Select(psc => psc.ParameterId).Any(pi => pi == ParameterId.BulkStatus);
            if(!bulkStatusMessageReceived)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            ExitDevice(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");

            if(!TracingContext.ResolveForm)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }

            // Clearing both flags here means the next timer finds the state valid and unforced, so
            // the repeat cycle stops.
            bulkStatusRequestForced = false;
            bulkStatusRequestPending = false;

            // A repeated bulk status still returns true. The event and the initial log entry
            // happen only on the first change to valid.
            if(IsValid)
            {
                return true;
            }

            IsValid = true;
            LogInitialBulkStatus();
            return true;
        }

        private void LogInitialBulkStatus()
        {
            object objectName = (object)this.contractNegotiator?.Contract ?? "contract unknown";
            ExitDevice(TraceEventType.Verbose, "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).", OpenSolution, objectName);
        }

        private void ScheduleBulkStatusRequest(bool force = false)
        {
            ExitDevice(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");

            bulkStatusRequestPending = true;
            // Or-ing the flag keeps an earlier forced request forced when a later call is not
            // forced.
            bulkStatusRequestForced |= force;

            // Each call makes its own timer with a randomised delay between the 1500 and 6000 ms
            // bounds. The callback stops and disposes the timer, so it acts only once.
            var timer = new Timer(DevicesController.GenerateRandomisedRequestDelayMilliseconds(MinBulkStatusRequestDelayMilliseconds, MaxBulkStatusRequestDelayMilliseconds));
            timer.Elapsed += BulkStatusRequestDelayTimer_Elapsed;
            timer.Start();
        }

        private void BulkStatusRequestDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");

                var timer = (Timer)sender;
                timer.Elapsed -= BulkStatusRequestDelayTimer_Elapsed;
                timer.Stop();
                timer.Dispose();

                // The result becomes the pending flag: true means a request was sent and another
                // timer scheduled, and false ends the cycle.
                this.bulkStatusRequestPending = SendBulkStatusRequestIfRequired();
            }
            catch(Exception exception)
            {
                // A failure ends the cycle, so a later Validate can schedule again. The exception
                // is rethrown only when the process is set to terminate on unhandled exceptions.
                this.bulkStatusRequestPending = false;
                ExitDevice(TraceEventType.Error, "BulkStatusRequestDelayTimer_Elapsed failed with {0}", exception);
                if(ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        /// <summary> 
        /// Checks that the device is online and the state is not already valid before requesting a BulkStatus.
        /// <para> This check is skipped if a user has forced a bulk status. </para>
        /// </summary>
        private bool SendBulkStatusRequestIfRequired()
        {
            // Each reference is copied and checked for null, so a timer that fires after
            // ResolveForm has cleared the fields returns false.
            ITracingContext tracingContext = this.TracingContext;
            if(tracingContext == null)
            {
                return false;
            }

            if(!tracingContext.ResolveForm)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }

            ComponentLookup options = this.registryOptions;
            if(options == null)
            {
                return false;
            }

            if(!options.IsComposed)
            {
                ExitDevice(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                return false;
            }

            // A valid state needs no further request unless one was forced.
            if(!bulkStatusRequestForced && IsValid)
            {
                ExitDevice(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                return false;
            }

            ExitDevice(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

            DevicesController controller = devicesController;
            if(controller == null)
            {
                return false;
            }
            INegotiatesCommsContract contractNegotiator = this.contractNegotiator;
            if(contractNegotiator == null)
            {
                return false;
            }
            CommsContract commsContract = contractNegotiator.Contract;
            if(commsContract == null)
            {
                ExitDevice(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }

            // The throttler limits only these log entries. The request on the following lines is
            // sent every time.
            if(this.requestLogThrottler.ShouldThrottle() == false)
            {
                if(this.IsValid)
                {
                    ExitDevice(TraceEventType.Verbose, "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", OpenSolution, commsContract);
                }
                else
                {
                    ExitDevice(TraceEventType.Verbose, "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", OpenSolution, commsContract);
                }
            }

            controller.RequestBulkStatus(tracingContext.HideFunction, commsContract);

            // Chains the next timer so the request repeats until CheckTemplate makes the check
            // above stop it.
            ScheduleBulkStatusRequest();

            return true;
        }

        /// <summary>
        /// Only the Failed status aborts; Agreed and Pending are ignored.
        /// </summary>
        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            if(((INegotiatesCommsContract)sender).AgreementStatus == AgreementStatus.Failed)
            {
                Abort();
            }
        }

        protected override void ResolveForm(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    // Unsubscribes before the references are cleared, because the negotiator would
                    // otherwise keep calling into this disposed object.
                    this.isValidChanged = null;
                    if(this.contractNegotiator != null)
                    {
                        this.contractNegotiator.AgreementStatusChanged -= OnAgreementStatusChanged;
                    }
                    this.devicesController = null;
                    this.registryOptions = null;
                    this.contractNegotiator = null;
                }
            }
            finally
            {
                base.ResolveForm(disposing);
            }
        }
    }
}
