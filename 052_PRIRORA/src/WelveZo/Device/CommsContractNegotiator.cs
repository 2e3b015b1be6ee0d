/*
 * Negotiates a communications contract with a remote device and reports its status as Pending,
 * Agreed or Failed. The constructor sets a provisional contract built from the lowest supported
 * device contract version. When the device reports a contract, it is accepted only if its protocol
 * version is not above the highest one implemented here and its device contract version is in the
 * supported set. Callers read the contract in force through the interface property: the
 * provisional one while pending, the received one once agreed, and null after failure. In this
 * code Failed is terminal, and every change of status raises AgreementStatusChanged.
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
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    internal sealed class CommsContractNegotiator : TraceEmitter, INegotiatesCommsContract, IProvidesCommsContract
    {
        /// <summary>
        /// When no supported versions are given, this is the only device contract version that
        /// IsContractSupported accepts.
        /// </summary>
        private static readonly Version NoDeviceContractVersion = Version.None;
        private static readonly CommsContract DefaultProvisionalContract = CommsContract.BuildWithLowestSupportedProtocolVersion(NoDeviceContractVersion);

        /// <summary>
        /// Holds the provisional contract. It is cleared to null after any evaluation or failure,
        /// and each assignment is traced.
        /// </summary>
        public CommsContract ClearAssembly
        {
            get
            {
                return provisionalContract;
            }
            private set
            {
                this.provisionalContract = value;
                ExitDevice(TraceEventType.Verbose, "Changed to provisional contract {0}.", (object)provisionalContract ?? "none");
            }
        }

        /// <summary>
        /// Set only by AgreeContract, and never cleared, so only the first reported contract is
        /// evaluated. Later reports are compared against it.
        /// </summary>
        public CommsContract ReceivedContract
        {
            get { return receivedContract; }
            private set
            {
                if(value.Equals(receivedContract))
                {
                    return;
                }

                this.receivedContract = value;
            }
        }

        /// <summary>
        /// Any status not covered here throws, so agreementStatus has to hold one of the three
        /// handled values before this is read.
        /// </summary>
        CommsContract IProvidesCommsContract.Contract
        {
            get
            {
                switch(AgreementStatus)
                {
                    case AgreementStatus.Pending:
                        return ClearAssembly;

                    case AgreementStatus.Agreed:
                        return ReceivedContract;

                    case AgreementStatus.Failed:
                        return null;

                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Derives the initial provisional contract. For example, the set {3, 1, 2} gives a
        /// contract built from version 1. An empty set gives DefaultProvisionalContract.
        /// </summary>
        public CommsContract OrderOptions
        {
            get
            {
                if(supportedDeviceContractVersions.Count == 0)
                {
                    return DefaultProvisionalContract;
                }

                return CommsContract.BuildWithLowestSupportedProtocolVersion(supportedDeviceContractVersions.OrderBy(v => v).First());
            }
        }

        /// <summary>
        /// Assigning the current value again does nothing, so the event is raised only on a real
        /// change.
        /// </summary>
        public AgreementStatus AgreementStatus
        {
            get { return agreementStatus; }
            private set
            {
                if(agreementStatus == value)
                {
                    return;
                }

                this.agreementStatus = value;
                OnAgreementStatusChanged();
            }
        }

        private void OnAgreementStatusChanged()
        {
            switch(AgreementStatus)
            {
                case AgreementStatus.Agreed:
                    ExitDevice(TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", OpenSolution, ReceivedContract);
                    RaiseAgreementStatusChanged();
                    break;

                case AgreementStatus.Failed:
                    // The provisional contract is still logged here because CheckImage and
                    // EvaluateReceivedContract set the status before they clear ClearAssembly.
                    ExitDevice(TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", OpenSolution, (object)ReceivedContract ?? "none", this.supportedDeviceContractVersions.Count > 0 ? this.supportedDeviceContractVersions.AsString(false, false) : "(none specified)", (object)ClearAssembly ?? "none");
                    RaiseAgreementStatusChanged();
                    break;

                case AgreementStatus.Pending:
                    RaiseAgreementStatusChanged();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the set used for matching.
        /// </summary>
        public HashSet<Version> SupportedDeviceContractVersions
        {
            get { return new HashSet<Version>(this.supportedDeviceContractVersions); }
        }

        /// <summary>
        /// Forces the Failed state. It returns false if the state was already Failed, so the event
        /// and the clearing happen only once.
        /// </summary>
        public bool CheckImage()
        {
            if(AgreementStatus == AgreementStatus.Failed)
            {
                // Was failed.
                return false;
            }

            AgreementStatus = AgreementStatus.Failed;
            ClearAssembly = null;

            return true;
        }

        /// <summary>
        /// Handles a contract reported by the device. The first report is evaluated. A repeat of
        /// the same contract returns whether the agreement holds. A different contract, such as v2
        /// followed by v3, cancels the agreement and returns false.
        /// </summary>
        public bool SearchClient(CommsContract contract)
        {
            if(AgreementStatus == AgreementStatus.Failed)
            {
                return false;
            }

            if(ReceivedContract == null)
            {
                return AgreeContract(contract);
            }

            if(contract.Equals(ReceivedContract) == false)
            {
                ExitDevice(TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", this.ReceivedContract, contract);
                CheckImage();
            }

            return AgreementStatus == AgreementStatus.Agreed;
        }

        private bool AgreeContract(CommsContract contract)
        {
            ReceivedContract = contract;

            return EvaluateReceivedContract();
        }

        private bool EvaluateReceivedContract()
        {
            try
            {
                if(IsContractSupported(ReceivedContract))
                {
                    AgreementStatus = AgreementStatus.Agreed;
                    return true;
                }

                AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                // This runs after the status setter has raised its event, so handlers still see
                // the old provisional contract.
                ClearAssembly = null;
            }
        }

        private bool IsContractSupported(CommsContract contract)
        {
            Version implementedProtocolVersion = ProtocolVersioning.HighestSupportedVersion;
            // For example, if the highest implemented version is 3 and the contract's protocol
            // version is 4, CompareTo is negative and the contract is rejected.
            if(implementedProtocolVersion.CompareTo(contract.ProtocolVersion) < 0)
            {
                // Remote device supports higher protocol version we haven't implemented.
                return false;
            }

            Version proposedDremoteContractVersion = contract.DeviceContractVersion;

            // With an empty supported set, only a contract carrying NoDeviceContractVersion
            // matches.
            return supportedDeviceContractVersions.Count == 0 ? proposedDremoteContractVersion.Equals(NoDeviceContractVersion) : supportedDeviceContractVersions.Contains(proposedDremoteContractVersion);
        }

        public event EventHandler AgreementStatusChanged
        {
            add
            {
                EventHandler initial = agreementStatusChanged;
                EventHandler recorded;
                // Lock-free subscribe: if another thread replaced the delegate between the read
                // and the exchange, CompareExchange returns that newer value and the loop retries
                // with it.
                do
                {
                    recorded = initial;
                    EventHandler desired = (EventHandler)Delegate.Combine(recorded, value);
                    initial = Interlocked.CompareExchange(ref agreementStatusChanged, desired, recorded);
                } while(initial != recorded);
            }

            remove
            {
                EventHandler initial = agreementStatusChanged;
                EventHandler recorded;
                do
                {
                    recorded = initial;
                    EventHandler desired = (EventHandler)Delegate.Remove(recorded, value);
                    initial = Interlocked.CompareExchange(ref agreementStatusChanged, desired, recorded);
                } while(initial != recorded);
            }
        }

        private void RaiseAgreementStatusChanged()
        {
            // The field is read once by the null-conditional call, so a handler removed at the
            // same moment cannot cause a null dereference.
            this.agreementStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void ResolveForm(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    // Drops all subscribers and empties the set, so no later evaluation can match
                    // a version.
                    this.agreementStatusChanged = null;
                    this.supportedDeviceContractVersions.Clear();
                }
            }
            finally
            {
                base.ResolveForm(disposing);
            }
        }

        public CommsContractNegotiator(HashSet<Version> supportedDeviceContractVersions)
        {
            // Copies the caller's set, so later changes to it do not affect negotiation. It has to
            // be assigned before OrderOptions is read on the next line.
            this.supportedDeviceContractVersions = new HashSet<Version>(supportedDeviceContractVersions);
            this.ClearAssembly = this.OrderOptions;
        }

        private CommsContract provisionalContract;
        private CommsContract receivedContract;
        private AgreementStatus agreementStatus;
        private readonly HashSet<Version> supportedDeviceContractVersions;
        private EventHandler agreementStatusChanged;
    }
}
