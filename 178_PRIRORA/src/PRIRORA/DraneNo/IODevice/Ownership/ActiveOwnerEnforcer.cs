using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Diagnostics;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.Ownership;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// Enforces active ownership with certain parameters.
    /// </summary>
    public class ActiveOwnerEnforcer
    {
        #region Static variables

        static readonly TraceSource Logger = new SeverityTraceSource("DraneNo.IODevice.Ownership.ActiveOwnerEnforcer");

        /// <summary>
        /// Created on first access to Instance; Lazy's default mode makes that creation
        /// thread-safe, so concurrent first callers share one enforcer.
        /// </summary>
        static readonly Lazy<ActiveOwnerEnforcer> _instance = new Lazy<ActiveOwnerEnforcer>(() => new ActiveOwnerEnforcer());
        #endregion

        #region Constructors

        /// <summary>
        /// An ownership enforcer.
        /// </summary>
        ActiveOwnerEnforcer()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="ActiveOwnerEnforcer"/> singleton.
        /// </summary>
        public static ActiveOwnerEnforcer Instance => _instance.Value;
        #endregion

        #region Public methods

        /// <summary>
        /// Initialises this instance by subscribing to device and ownership changes.
        /// </summary>
        public void Initialise()
        {
            // Any change to the set of hosted devices re-applies read-only states, so newly added
            // devices pick up the current ownership.
            DanteDevicesHost.Instance.HostedDevices.CollectionChanged += UpdateRequested;

            // Both ownership events share one handler because either change can alter whether this
            // host is the active owner.
            ConfiguredOwnershipProvider.Instance.IsOwnershipSharedChanged += OwnershipStateChanged;
            ConfiguredOwnershipProvider.Instance.IsActiveOwnerChanged += OwnershipStateChanged;

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles a desire to process parameter read only states.
        /// </summary>
        void RequestUpdate()
        {
            // Without shared-ownership support nothing is enforced here, and parameters keep
            // whatever read-only state they already have.
            if (!ConfiguredOwnershipProvider.Instance.IsSharedOwnershipSupported)
            {
                return;
            }

            // Don't run this on the Network thread.
            Task.Run(UpdateParameterReadOnlyStates);
        }

        /// <summary>
        /// Performs update on device changes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        void UpdateRequested(object? sender, EventArgs e)
        {
            RequestUpdate();
        }

        /// <summary>
        /// Performs update of ownership state.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event args.</param>
        void OwnershipStateChanged(object? sender, EventArgs e)
        {
            RequestUpdate();
        }
        
        /// <summary>
        /// Updates read-only states.
        /// </summary>
        void UpdateParameterReadOnlyStates()
        {
            // This runs on a thread-pool thread, so any exception is logged here rather than left
            // to go unobserved in the task.
            try
            {
                ThreadManager.AddAndSetDebugName("ActiveOwnerEnforcer_UpdateParameterReadOnlyStates");

                // Read once so every parameter in this pass gets the same value, even if ownership
                // changes midway; that change raises its own event and a later pass.
                var activeOwner = ConfiguredOwnershipProvider.Instance.IsActiveOwner;

                // The enforcer passes itself as the source, so its read-only claim sits apart from
                // claims made by other sources on the same parameter.
                void ReadOnlySettingAction(DeviceParameter param) => param.UpdateReadOnly(this, !activeOwner, false);

                // ToArray snapshots the collection so a device added or removed during the pass
                // cannot break the enumeration.
                foreach (var device in DanteDevicesHost.Instance.HostedDevices.Cast<DanteDeviceDriver>().ToArray())
                {
                    var devParams = device.DeviceIOCollections
                        .SelectMany(col => col.Inputs)
                        .OfType<IHostsAccessibleDeviceParameters>();

                    devParams = devParams
                        .Concat(device.DeviceIOCollections
                            .SelectMany(col => col.Outputs)
                            .OfType<IHostsAccessibleDeviceParameters>());

                    // The device itself may also host parameters, and is included alongside its
                    // input and output hosts.
                    if (device is IHostsAccessibleDeviceParameters hosts)
                    {
                        devParams = devParams.Concat(new IHostsAccessibleDeviceParameters[] { hosts });
                    }

                    // The predicate accepts every parameter, so all of them follow the
                    // active-owner state.
                    devParams.ForEach(h => h.PerformActionOnDeviceParameters(ReadOnlySettingAction, dp => true));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "ActiveOwnerEnforcer_UpdateParameterReadOnlyStates: exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        #endregion
    }
}
