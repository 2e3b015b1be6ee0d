/*
 * Prepares the broadcast server's IO and Dante layer and keeps Blacklight card settings in the
 * project. UncheckDockingPane registers the local host, the route name generator, and the
 * file-sync and snapshot specifiers. It then initialises the IO network core components, tags,
 * labelling and sub-host ID providers, and ends by running every device driver composer in a fixed
 * sequence through BroadcastDriverComposer. DeleteImage later reaches the same file-sync specifier
 * that UncheckDockingPane installed. BlacklightProjectItem saves and restores the Blacklight card
 * configuration through a project memento, and records which threads are currently applying one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace BroadcastAudioServer
{
    using PRIRORA.DraneNo.IODevice.Construction;

    using PRIRORA.AudioServer.IO;
    using PRIRORA.Blacklight.GenericControl;
    using PRIRORA.ConsoleIO;
    using PRIRORA.DanteRouting;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.IONet;
    using PRIRORA.IONet.CoreComponents;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IONet.Labelling;
    using PRIRORA.IONet.Snapshotting;
    using PRIRORA.IONet.Tagging;
    using PRIRORA.NetworkTypes;
    using PRIRORA.RoutingEngine;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.Construction;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.Network;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform.Composition;

    using System.Net.NetworkInformation;

    /// <summary>
    /// The dante init.
    /// </summary>
    internal static class BroadcastCompositionPreparation
    {
        #region Methods

        /// <summary>
        /// The dante init.
        /// </summary>
        internal static void UncheckDockingPane()
        {
            // Register IP.
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new LocalMachineHostProvider());

            RouteNameGeneratorProvider.RegisterRouteNameGenerator(new RouteNameGenerator());

            // Register Broadcast Implementation
            FileSyncSpecifier.Instance.Specifier = new DeviceLibraryFileSyncSpecifier();
            SnapshotLoadOfLocalHostSpecifier.Instance.RegisterSpecifier(new LocalHostSnapshotLoadSpecifier());
            
            // Initialise IO.Core.Dante component importer.
            CoreComponentsImporter.Initialise();

            // This machine's own host (the local host registered above) joins the IO network.
            Host localHost = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost;
            // The same Host object feeds both the domains registry and NetManager's local ID, so
            // the two agree on this machine's identity.
            CoreComponentsImporter.DomainsManager.Register(localHost);
            NetManager.Instance.LocalId = localHost.HostID;

            // Register the global tags.
            CoreComponentsImporter.GlobalTagsRegistry.Initialise(new GlobalTagUidFactoryGenericFunction());

            LabellingManager.Instance.Initialise();

            // Get Dante Domain IDs.
            SubHostIdProviderManager.RegisterProvider(IoDeviceSubHostIdProvider.Build());
            // Two sub-host ID providers are registered, one built for IO devices and one for
            // console IO.
            SubHostIdProviderManager.RegisterProvider(ConsoleIoSubHostIdProvider.Build());

            // Initialise Core Tempest Devices
            var coreFactories = new PRIRORA.DraneNo.Construction.CoreComponentsInitialiserFactories(() => new AudioServerNetworkAdapterConfigurationProvider(), () => new DefaultNetworkAdapterMonitor());
            // The third factory returns null, so the IO-device initialiser gets no object from
            // that slot.
            var ioFactories =
                new PRIRORA.DraneNo.IODevice.Construction.CoreComponentsInitialiserFactories(
                    () => new ServerEnvironmentConfiguration(),
                    () => new DevicesBehaviourSpecifier(),
                    () => null); 

            // The core initialiser runs before the IO-device initialiser, and both run before the
            // Dante suppressor is registered and the drivers are composed.
            PRIRORA.DraneNo.Construction.CoreComponentsInitialiser.Init(coreFactories);
            PRIRORA.DraneNo.IODevice.Construction.CoreComponentsInitialiser.Init(ioFactories);
            DanteSubscriptionModificationSuppressor.RegisterDanteSubscriptionModificationSuppressor(new DspConnectionPermittedMonitor());
            // Driver composition is the final step, after the core components and device
            // initialisers are in place.
            BroadcastDriverComposer.ComposeDrivers();
        }

        /// <summary>
        /// Calls InsertEditor on the registered broadcast file sync specifier.
        /// </summary>
        internal static void DeleteImage()
        {
            ((FileSyncSpecifier.Instance.Specifier as DeviceLibraryFileSyncSpecifier))?.InsertEditor();
        }
        #endregion
    }

    /// <summary>
    /// The broadcast Dante device driver composer.
    /// </summary>
    internal static class BroadcastDriverComposer
    {
        /// <summary>
        /// Shared by both ComposeDrivers messages; Information level lets Information, Warning,
        /// Error and Critical events through.
        /// </summary>
        private static SeverityTraceSource trace = new SeverityTraceSource("BroadcastDriverComposer", SourceLevels.Information);
        #region Methods

        /// <summary>
        /// Composes the device drivers.
        /// </summary>
        internal static void ComposeDrivers()
        {
            // Each composer below is called once in the listed order; nothing catches exceptions
            // here, so the finish message is written only if none of them throws.
            trace.TraceEvent(TraceEventType.Information, 0, "Started Composing Broadcast Dante Device Drivers.");

            PRIRORA.A16_D16.Driver.DriverComposer.ComposeDriver();

            PRIRORA.A32.Driver.DriverComposer.ComposeDriver();

            PRIRORA.D64.Driver.DriverComposer.ComposeDriver();

            PRIRORA.DanteHC.Driver.DriverComposer.ComposeDriver();

            PRIRORA.DanteStageBox.Driver.DriverComposer.ComposeDriver();

            PRIRORA.GenericDanteDevice.DriverComposer.ComposeDriver();

            PRIRORA.GPIO32.Driver.DriverComposer.ComposeDriver();

            PRIRORA.IODevice.GenericControl.DriverComposer.ComposeDriver();

            PRIRORA.IONet.GenericControl.DriverComposer.ComposeDriver();

            PRIRORA.MadiBridge.Driver.DriverComposer.ComposeDriver();

            PRIRORA.MixedFormatStageBox.Driver.DriverComposer.ComposeDriver();

            PRIRORA.RedNetStageBox.Driver.DriverComposer.ComposeDriver();

            PRIRORA.SB_16_12.Driver.DriverComposer.ComposeDriver();

            PRIRORA.SB_32_24.Driver.DriverComposer.ComposeDriver();

            PRIRORA.VelneVio.Driver.DriverComposer.ComposeDriver();

            PRIRORA.RenveliaWirelessStagebox.Driver.DriverComposer.ComposeDriver();

            // The two DraneNo generic control composers come last in the sequence.
            PRIRORA.DraneNo.GenericControl.DriverComposer.ComposeDriver();

            PRIRORA.DraneNo.IODevice.GenericControl.DriverComposer.ComposeDriver();

            trace.TraceEvent(TraceEventType.Information, 0, "Finished Composing Broadcast Dante Device Drivers.");
        }
        #endregion
    }

    /// <summary>
    /// A single shared project item that stores the Blacklight card configurations in project
    /// mementos and reports version 1.2. ApplyMemento records the calling thread so that
    /// IsOnMementoApplyingThread can tell code whether the current thread is inside an apply.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ProjectItem))]
    internal sealed class BlacklightProjectItem : ProjectItem
    {
        /// <summary>
        /// Managed thread ids of threads currently inside ApplyMemento; ApplyMemento checks before
        /// adding, so each id appears at most once.
        /// </summary>
        private readonly List<int> applyingThreadIds = new List<int>();

        public BlacklightProjectItem()
        {
        }

        /// <summary>
        /// Resolved through GetController on every access rather than being cached.
        /// </summary>
        private GlobalMadiOnBlacklightController BlacklightController
        {
            get
            {
                return this.GetController<GlobalMadiOnBlacklightController>();
            }
        }

        /// <summary>
        /// Major version 1; together with minor version 2 below, the item reports version 1.2.
        /// </summary>
        protected override int CurrentMajorVersion
        {
            get
            {
                return 1;
            }
        }

        protected override int CurrentMinorVersion
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Matches the type that BuildMemento creates and ApplyMemento casts to.
        /// </summary>
        public override Type ProjectMementoType
        {
            get
            {
                return typeof(PRIRORA.AudioServer.IO.Configuration.Memento);
            }
        }

        /// <summary>
        /// The controller's current snapshot is the only data put into the memento.
        /// </summary>
        protected override ProjectMemento BuildMemento()
        {
            return new PRIRORA.AudioServer.IO.Configuration.Memento
                       {
                           BlacklightCardConfigurations =
                               this.BlacklightController.CurrentSnapshot
                       };
        }

        /// <summary>
        /// True only while the calling thread is inside ApplyMemento, so code reached from
        /// LoadSnapshot on that thread sees true.
        /// </summary>
        public override bool IsOnMementoApplyingThread
        {
            get { return this.applyingThreadIds.Contains(Thread.CurrentThread.ManagedThreadId);}
        }

        protected override void ApplyMemento(ProjectMemento projectMemento)
        {
            int currentTreadId = Thread.CurrentThread.ManagedThreadId;

            try
            {
                // A nested call on the same thread finds its id already present and adds nothing.
                // Its finally then removes that one id, so after the inner call returns the outer
                // call is no longer reported as applying.
                if (!this.applyingThreadIds.Contains(currentTreadId))
                {
                    this.applyingThreadIds.Add(currentTreadId);
                }

                // A memento of any other type makes this cast throw InvalidCastException, and the
                // finally still removes the thread id.
                PRIRORA.AudioServer.IO.Configuration.Memento memento = (PRIRORA.AudioServer.IO.Configuration.Memento)projectMemento;
                
                // If the product memento contains any Blacklight card configurations apply it.
                if (memento.BlacklightCardConfigurations != null)
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "Loading Blacklight configuration from project.");

                    // A null configuration list leaves the controller untouched; a false result
                    // from LoadSnapshot is turned into an exception so the caller sees the
                    // failure.
                    if (!this.BlacklightController.LoadSnapshot(memento.BlacklightCardConfigurations))
                    {
                        throw new InvalidOperationException("Failed to load Blacklight configuration.");
                    }
                }
            }
            finally
            {
                // Runs after a successful load, a failed load or a bad cast alike, so the id is
                // removed on every exit path.
                this.applyingThreadIds.Remove(currentTreadId);
            }
        }
    }
}
