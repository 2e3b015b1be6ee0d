/*
 * Registers the assembly's shared pieces in a fixed order through Init. It registers the
 * snapshotter's known memento types and initialises the snapshotter. It then adds two vendor
 * message handlers and registers the objects that three caller-supplied factories produce with the
 * matching singletons. Last, it initialises the active-owner enforcer.
 * CoreComponentsInitialiserFactories only carries those three factories into Init.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation.Messaging;
    using PRIRORA.DraneNo.IODevice.Snapshotting;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DraneNo.IODevice.Ownership;

    /// <summary>
    /// Provides factories for shared semantics.
    /// </summary>
    public class CoreComponentsInitialiserFactories
    {
        /// <summary>
        /// The delegates are stored, not invoked. Init calls each one once, so they produce their
        /// objects at initialisation time.
        /// </summary>
        public CoreComponentsInitialiserFactories(
            Func<ISpecifiesEnvironmentConfiguration> environmentConfigurationSpecifierFactory,
            Func<ISpecifiesDevicesBehaviour> devicesBehaviourSpecifierFactory,
            Func<IProvidesGroupingIds> groupingIdsProviderFactory)
        {
            this.EnvironmentConfigurationSpecifierFactory = environmentConfigurationSpecifierFactory;
            this.DevicesBehaviourSpecifierFactory = devicesBehaviourSpecifierFactory;
            this.GroupingIdsProviderFactory = groupingIdsProviderFactory;
        }

        /// <summary>
        /// Gets the environment configuration specifier factory.
        /// </summary>
        public Func<ISpecifiesEnvironmentConfiguration> EnvironmentConfigurationSpecifierFactory { get; private set; }

        /// <summary>
        /// Gets the devices behaviour specifier factory.
        /// </summary>
        public Func<ISpecifiesDevicesBehaviour> DevicesBehaviourSpecifierFactory { get; private set; }

        /// <summary>
        /// Gets the grouping ids provider factory.
        /// </summary>
        public Func<IProvidesGroupingIds> GroupingIdsProviderFactory { get; private set; }
    }

    /// <summary>
    /// Provides initialisation of extended semantics.
    /// </summary>
    public static class CoreComponentsInitialiser
    {
        /// <summary>
        /// Initialises the DraneNo.IODevice assembly.
        /// </summary>
        /// <param name="factories">The factories required for initialisation.
        /// </param>
        public static void Init(CoreComponentsInitialiserFactories factories)
        {
            // The memento types are added before the snapshotter's Initialise is called on the
            // next line.
            DanteDeviceConfigurationSnapshotter.AddKnownTypes(
                typeof(DanteDeviceConfigurationMemento),
                typeof(SerialDanteDeviceConfigurationMemento));
            DanteDeviceConfigurationSnapshotter.Instance.Initialise();

            // Two handlers are registered: this namespace's MessageHandler, and then the
            // DanteRedNetVendor one.
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(
                MessageHandler.Instance);

            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(
                DanteRedNetVendor.Implementation.Messaging.MessageHandler.Instance);

            // Each factory runs here once per Init call, and its result goes to the matching
            // singleton. A null delegate throws NullReferenceException at this point.
            DevicesBehaviourSpecifier.Instance.RegisterSpecifier(factories.DevicesBehaviourSpecifierFactory());

            EnvironmentConfigurationSpecifier.Instance.RegisterSpecifier(factories.EnvironmentConfigurationSpecifierFactory());

            GroupingIdsProvider.Instance.RegisterProvider(factories.GroupingIdsProviderFactory());

            // The owner enforcer is initialised last, after the specifiers and the grouping-ids
            // provider are registered.
            ActiveOwnerEnforcer.Instance.Initialise();
        }
    }
}
