using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    /// <summary>
    ///     A singleton class used for passing state between different logical device views.
    ///     This class is used for:
    ///     a) Notifying when it is in editing mode or not.
    ///     b) Notifying the currently selected Signals (its used for restricting the available Streams)
    ///     c) Notifying the local restricted Domains list (for re-displaying the currently hidden Local Components)
    /// </summary>
    public class LogicalDevicesEditingStatusManager
    {
        private bool _isEditingModeEnabled;

        private readonly List<string> _restrictedDomains = new List<string>();
        private Signals _previousStreamSignals;

        private LogicalDevicesEditingStatusManager()
        {
        }

        /// <summary>
        /// Lazy gives one shared instance, created on first access, so every logical device view
        /// sees the same editing state.
        /// </summary>
        private static readonly Lazy<LogicalDevicesEditingStatusManager> s_instance =
            new Lazy<LogicalDevicesEditingStatusManager>(() => new LogicalDevicesEditingStatusManager());

        public static LogicalDevicesEditingStatusManager Instance => s_instance.Value;

        /// <summary>
        ///     True if user is currently editing (after pressing the 'Edit' button).
        /// </summary>
        public bool IsEditingModeEnabled
        {
            get => _isEditingModeEnabled;
            set
            {
                // Setting the current value again raises no event, so listeners only react to real
                // transitions.
                if (value == _isEditingModeEnabled)
                {
                    return;
                }

                _isEditingModeEnabled = value;

                OnIsEditingModeEnabledChanged();
            }
        }

        /// <summary>
        ///     Notification of <see cref="IsEditingModeEnabled" /> changing
        /// </summary>
        public event EventHandler<BoolValueEventArgs> IsEditingModeEnabledChanged;

        private void OnIsEditingModeEnabledChanged()
        {
            IsEditingModeEnabledChanged?.Invoke(this, new BoolValueEventArgs(IsEditingModeEnabled));
        }

        /// <summary>
        ///     The currently edited logical component's <see cref="Signals" />
        /// </summary>
        public Signals CurrentlyEditingSignals
        {
            get => _previousStreamSignals;

            set
            {
                // The Signals values are compared with ==, so re-assigning an equal value is
                // ignored and raises no change notification.
                if (value == _previousStreamSignals)
                {
                    return;
                }

                _previousStreamSignals = value;
                OnCurrentlyEditingSignalsChanged();
            }
        }

        /// <summary>
        ///     Notifies listeners of changing <see cref="CurrentlyEditingSignals" />
        /// </summary>
        public event EventHandler<EnumValueEventArgs<Signals>> CurrentlyEditingSignalsChanged;

        private void OnCurrentlyEditingSignalsChanged()
        {
            CurrentlyEditingSignalsChanged?.Invoke(this, new EnumValueEventArgs<Signals>(CurrentlyEditingSignals));
        }

        /// <summary>
        /// Returns a read-only wrapper, so callers cannot add or remove restricted domains through
        /// this property.
        /// </summary>
        public ReadOnlyCollection<string> RestrictedDomains => _restrictedDomains.AsReadOnly();


        /// <summary>
        ///     Notifies listeners of changed restricted domains list
        /// </summary>
        public event EventHandler<StringListValueEventArgs> RestrictedDomainListChanged;


        /// <summary>
        ///     Replaces a IONet physical device with another.
        ///     Used for configuring the hardware that points to a logical signal.
        /// </summary>
        /// <param name="logicalComponentVm">The logical device to be configured</param>
        /// <param name="physicalDomainVm">The IONet physical device (e.g. ASI2P1)</param>
        public void UpdateLogicalDeviceComponent(
            LogicalDeviceComponentViewModel logicalComponentVm,
            DomainViewModel physicalDomainVm)
        {
            PriroraAssert.Assert(logicalComponentVm != null, "logicalComponentVm != null");
            PriroraAssert.Assert(physicalDomainVm != null, "physicalDomainVm != null");

            // Both addresses are read now, so the queued service call works on the addresses as
            // they were when it was requested.
            var logicalAddress = logicalComponentVm.LogicalComponent.Domain.Address;
            var physicalAddress = physicalDomainVm.Domain.Address;
            // Asynchronous: the alias replacement happens on the remote service after this method
            // returns, and nothing here waits for or reports its result.
            Imports.Instance.AccessServiceAsync<ILogicalsFactoryService>(
                service => service.ReplaceLogicalComponentAlias(logicalAddress, physicalAddress));
        }
    }
}
