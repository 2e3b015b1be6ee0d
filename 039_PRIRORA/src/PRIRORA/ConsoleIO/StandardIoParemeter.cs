/*
 * Holds two helpers. NumberedSyncSourceRegistry is a composition-exported bootstrap component that
 * collects every imported sync source availability publisher into a locked map keyed by
 * SyncSource. It exposes itself through a static Instance and fires a static InstanceReady event
 * once the map is filled. OperatingLevelProvider exposes the system operating level setting
 * through IProvidesOperatingLevel, reading the value on demand and re-raising the setting's change
 * event as its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.AudioEngineLib;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using Options;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using ConsoleIO;

namespace PRIRORA.ConsoleIO
{
    [Export(typeof(IServerBootstrapComponent))]
    public sealed class NumberedSyncSourceRegistry : ServerBootstrapComponent
    {
        #region Initialization

        private static NumberedSyncSourceRegistry instance_;
        /// <summary>
        /// Static, so subscribers are shared. Only handlers added before the constructor runs are
        /// notified; code that subscribes later should read Instance instead.
        /// </summary>
        private static EventHandler instanceReady_;

        private readonly object syncSourceRegistryLocker_ = new object();
        private readonly Dictionary<SyncSource, IProvidesResourceAvailability<int>> syncSourceAvailabilities_ = new Dictionary<SyncSource, IProvidesResourceAvailability<int>>();

        [ImportingConstructor]
        private NumberedSyncSourceRegistry([ImportMany] IEnumerable<IProvidesSyncSourceAvailability> syncSourceAvailabilityPublishers)
        {
            // Instance is set before registration and before the ready event, so InstanceReady
            // handlers can reach the registry through Instance as well as through the sender.
            Instance = this;

            foreach (var sourceAvailability in syncSourceAvailabilityPublishers)
            {
                // Two publishers for the same SyncSource make AddSyncSourceAvailabilityPublisher
                // throw ArgumentException, and that exception escapes the constructor.
                AddSyncSourceAvailabilityPublisher(sourceAvailability.SyncSource, sourceAvailability.ResourceAvailability);
            }
            
            RaiseInstanceReady();
        }

        #endregion

        #region Public Properties

        public static NumberedSyncSourceRegistry Instance
        {
            get { return instance_; }
            private set { instance_ = value; }
        }

        public static event EventHandler InstanceReady
        {
            add { instanceReady_ += value; }
            remove { instanceReady_ -= value; }
        }

        #endregion

        private static void RaiseInstanceReady()
        {
            if (instanceReady_ != null)
            {
                instanceReady_(Instance, EventArgs.Empty);
            }
        }

        private void AddSyncSourceAvailabilityPublisher(SyncSource syncSource, IProvidesResourceAvailability<int> availabilityPublisher)
        {
            // The lock guards the map against concurrent lookups through
            // GetNumberedSyncSourceAvailabilityPublisher.
            lock (syncSourceRegistryLocker_)
            {
                if (syncSourceAvailabilities_.ContainsKey(syncSource))
                {
                    throw new ArgumentException("A sync source availability publisher has already been registered against " + syncSource, "syncSource");
                }

                syncSourceAvailabilities_[syncSource] = availabilityPublisher;
            }
        }

        /// <summary>
        /// Returns null, not an exception, for a sync source with no registered publisher.
        /// </summary>
        public IProvidesResourceAvailability<int> GetNumberedSyncSourceAvailabilityPublisher(SyncSource syncSource)
        {
            lock (syncSourceRegistryLocker_)
            {
                return syncSourceAvailabilities_.ContainsKey(syncSource) ? syncSourceAvailabilities_[syncSource] : null;
            }
        }
    }

    public class OperatingLevelProvider : IProvidesOperatingLevel
    {
        #region Initialization

        /// <summary>
        /// Subscribes immediately, so the system settings viewer and its OperatingLevel setting
        /// must already exist when this object is constructed.
        /// </summary>
        internal OperatingLevelProvider()
        {
            OperatingLevelControl.ValueChanged += OperatingLevelControlValueChanged;
        }

        #endregion

        #region Properties

        private static RealSettingViewer OperatingLevelControl
        {
            // Looked up through the global settings viewer on every access rather than cached.
            get { return SystemSettingsViewer.TheSettingsViewer.OperatingLevel; }
        }

        #endregion

        #region Implementation: IProvidesOperatingLevel

        double IProvidesOperatingLevel.Value
        {
            // Read from the setting on each call; no value is stored here.
            get { return OperatingLevelControl.GetRealValue(); }
        }

        public event EventHandler ValueChanged;

        #endregion

        #region Events & Handlers

        private void RaiseValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Forwards the setting's change with this provider, not the setting, as the sender.
        /// </summary>
        private void OperatingLevelControlValueChanged(object sender, EventArgs e)
        {
            RaiseValueChanged();
        }

        #endregion
    }
}
