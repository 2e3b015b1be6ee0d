/*
 * Links a Dante device driver to the ConMon protocol layer and supplies some helper types.
 * PriroraConMonDeviceHost reads the driver's attributes once, at construction, to decide whether
 * the device takes part in the protocol and which versions it supports. Connect then builds an
 * online or offline device through the messaging gateway, Disconnect composes that device from the
 * parameter builders of the driver and its IO, and driver renames reach the device until Dispose
 * unhooks them. PriroraDanteDeviceDriver creates that host, takes its gateway from the
 * environment's services, builds IO parameters for every SubHostId except Temperature, Fan and
 * Psu, and signals when its parameters-ready flag changes. TemperatureSensorMonitor is a lazily
 * created singleton that maps registered sensors to their device and relays each formatted
 * temperature update as a DeviceTemperatureChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.AllowedDevices;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using PriroraVersion = PRIRORA.WelveZo.Version;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Holds the driver for its whole life and keeps a subscription to the driver's NameChanged
    /// event from construction until Dispose.
    /// </summary>
    public class PriroraConMonDeviceHost : ConMonDeviceHost
    {
        #region Fields

        /// <summary>
        /// Never null after the constructor, so the Clone in SupportedConmonVersions cannot fail on
        /// a missing attribute.
        /// </summary>
        private readonly PriroraVersion[] m_SupportedConmonVersions;
        private DanteDeviceDriver m_DanteDeviceDriver;
        /// <summary>
        /// Set only by Connect, and cleared by Dispose; it is null before Connect, after Dispose,
        /// or when the gateway's device is not a PriroraConMonDevice.
        /// </summary>
        public PriroraConMonDevice m_priroraConMonDevice;

        private readonly bool m_DeviceImplementsConMonProtocol;

        #endregion

        #region Constructors

        public PriroraConMonDeviceHost(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            m_DanteDeviceDriver = deviceDriver;

            m_DeviceImplementsConMonProtocol = DetermineDeviceImplementsConMonProtocol(m_DanteDeviceDriver);
            // GetSupportedConmonVersions yields null when the driver has no VersionsAttribute, and
            // the empty array replaces it here.
            m_SupportedConmonVersions = GetSupportedConmonVersions(m_DanteDeviceDriver) ?? new PriroraVersion[0];

            // The driver's event holds a reference to this host until Dispose removes the handler.
            m_DanteDeviceDriver.NameChanged += OnNameChanged;
        }

        #endregion

        #region Private methods

        private static bool DetermineDeviceImplementsConMonProtocol(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            var returnVal = DeviceSpecificationAttribute.GetValue(deviceDriver,
                value => value.ImplementsPriroraConMonProtocol);
            return returnVal;
        }

        private static PriroraVersion[] GetSupportedConmonVersions(DanteDeviceDriver deviceDriver)
        {
            PriroraAssert.Assert(deviceDriver != null);

            // The null passed here is the default used when the attribute is absent.
            return AttributeHelpers.GetValueFromAttribute<VersionsAttribute, PriroraVersion[]>(deviceDriver,
                value => value.Versions,
                null);
        }

        #endregion

        #region Internal properties

        public override ConMonDevice ConMonDevice => m_priroraConMonDevice;

        public override bool DeviceImplementsConMonProtocol => m_DeviceImplementsConMonProtocol;

        internal virtual PriroraVersion[] SupportedConmonVersions
        {
            // Clone hands callers a separate array, so reordering or replacing its items cannot
            // change this host's list; the version objects themselves are shared.
            get { return (PriroraVersion[])m_SupportedConmonVersions.Clone(); }
        }

        /// <summary>
        /// An iterator that runs again on every enumeration: it yields the driver's own builder
        /// first, then one builder per IO in DanteDeviceIO order, skipping any null builder.
        /// </summary>
        private IEnumerable<IBuildsPriroraConMonDeviceParameters> DeviceIOConMonBuilders
        {
            get
            {
                var deviceConMonBuilder = m_DanteDeviceDriver.GetPriroraConMonDeviceParametersBuilder();
                if (deviceConMonBuilder != null)
                    yield return deviceConMonBuilder;

                foreach (var deviceIO in m_DanteDeviceDriver.DanteDeviceIO)
                {
                    var IOConMonBuilder = deviceIO.GetPriroraConMonDeviceParametersBuilder();
                    if (IOConMonBuilder != null)
                        yield return IOConMonBuilder;
                }
            }
        }

        #endregion

        #region Internal methods

        internal override bool Connect(ConMonMessagingGateway conMonMessagingGateway,
            Client constructionArguments)
        {
            PriroraAssert.Assert(conMonMessagingGateway != null);
            PriroraAssert.Assert(constructionArguments != null);

            // Returning false leaves m_priroraConMonDevice unset, so ConMonDevice stays null for
            // devices outside the protocol.
            if (!DeviceImplementsConMonProtocol)
                return false;

            // The property is virtual, so an override may return null; that case gets an empty
            // set. Duplicate versions collapse into one entry in the set.
            var supportedConmonVersions = SupportedConmonVersions;
            var supportedVersionsSet = supportedConmonVersions != null
                ? new HashSet<PriroraVersion>(supportedConmonVersions)
                : new HashSet<PriroraVersion>();

            var priroraDeviceConstructionArguments = new PriroraDeviceConstructionArguments(
                m_DanteDeviceDriver.Name,
                constructionArguments,
                supportedVersionsSet,
                m_DanteDeviceDriver);

            // A driver with a device id gets an online device bound to that id; one without an id
            // gets an offline device built from the same arguments.
            var deviceId = m_DanteDeviceDriver.DanteDeviceId;
            ConMonDevice priroraConMonDevice;
            if (deviceId != null)
            {
                priroraConMonDevice = conMonMessagingGateway.BuildOnlineDevice(deviceId, priroraDeviceConstructionArguments);
            }
            else
            {
                priroraConMonDevice = conMonMessagingGateway.BuildOfflineDevice(priroraDeviceConstructionArguments);
            }


            // The as-cast yields null when the gateway returns another ConMonDevice type, and true
            // is still returned in that case.
            m_priroraConMonDevice = priroraConMonDevice as PriroraConMonDevice;
            return true;
        }

        /// <summary>
        /// Does nothing for devices outside the protocol, just as Connect does.
        /// </summary>
        internal override void Disconnect()
        {
            if (!DeviceImplementsConMonProtocol)
                return;

            // Builds one component map from every builder's parameters, with null parameters
            // dropped. ToDictionary throws on a duplicate Id, so no two builders may yield the
            // same Id. The cast throws if any parameter is not a PriroraConMonDeviceComponent.
            // Must run after Connect; if that call's result was not a
            // PriroraConMonDevice, m_priroraConMonDevice is null and this throws.
            m_priroraConMonDevice.Compose(DeviceIOConMonBuilders.SelectMany(builder => builder.BuildPriroraConMonDeviceParameters()).WhereNotNull().ToDictionary(param => param.Id,
                param => (PriroraConMonDeviceComponent) param));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The cast assumes the sender is a DanteDeviceDriver, which holds for the only
        /// subscription made, in the constructor.
        /// </summary>
        private void OnNameChanged(object sender, System.EventArgs e)
        {
            // Read once into a local; the device is null before Connect succeeds and
            // after Dispose, and renames in those states are ignored.
            var devinf = m_priroraConMonDevice;
            if(devinf != null)
            {
                devinf.Name = ((DanteDeviceDriver)sender).Name;
            }
        }

        #endregion


        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Copied to a local because the field is cleared a few lines later; the
                    // handler is removed before the references are dropped.
                    var driver = m_DanteDeviceDriver;
                    if (driver != null)
                    {
                        driver.NameChanged -= OnNameChanged;
                    }

                    m_DanteDeviceDriver = null;
                    m_priroraConMonDevice = null;
                }
            }
            finally
            {
                // The finally block makes the base class dispose even if removing the handler
                // throws.
                base.Dispose(disposing);
            }
        }

        #endregion

    }




    public abstract class PriroraDanteDeviceDriver : DanteDeviceDriver, IHostsAccessibleDeviceParameters, IHostsDeviceParameters
    {
        private bool m_DeviceParametersReady;

        protected PriroraDanteDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            PriroraAssert.Assert(host != null);
        }

        public override void BuildConMonDeviceHost()
        {
            // Every call makes a new host and replaces the previous one; the old host is not
            // disposed here.
            ConMonDeviceHost = new PriroraConMonDeviceHost(this);
        }

        protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
        {
            // Looks up the gateway by its concrete PriroraConMonMessagingGateway type in the
            // environment's services.
            return environment.Services.Get<PriroraConMonMessagingGateway>();
        }

        /// <summary>
        /// Returns null by default; a subclass overrides it to hand an ownership parameter to each
        /// IO's BuildParameters.
        /// </summary>
        protected virtual LocalOwnershipStateDeviceParameter LocalOwnershipParameter { get { return null; } }

        protected override void BuildDeviceParameters()
        {
            // Setting the flag first means DeviceParametersReadyChanged fires, and its handlers
            // run, before the base class has built anything.
            DeviceParametersReady = true;
            base.BuildDeviceParameters();
        }

        protected override void BuildIOParameters()
        {

            // These sub-hosts are filtered out by the query below, not included.
            var includedChannelTypes = new[]
            {
                SubHostId.Temperature, SubHostId.Fan, SubHostId.Psu
            };

            // For each SubHostId not in the list above, the matching IO collection is fetched,
            // null collections are skipped, and its inputs then outputs are flattened. For
            // example, Audio is kept while Fan is dropped.
            var includedIO = from subHostId in Enum.GetValues(typeof(SubHostId)).Cast<SubHostId>().Where(subHostId => !includedChannelTypes.Contains(subHostId)).ToArray()
                             select GetDeviceIOCollection(subHostId) into deviceIOCollection
                             where deviceIOCollection != null
                             from toIterate in deviceIOCollection.Inputs.Concat(deviceIOCollection.Outputs)
                             select toIterate;

            // Only items that are DanteDeviceIO get parameters built, and all of them receive the
            // same LocalOwnershipParameter value.
            includedIO.OfType<DanteDeviceIO>().ForEach((deviceIO, index) => deviceIO.BuildParameters(LocalOwnershipParameter));

            // IO parameters are built before the base class runs its own step.
            base.BuildIOParameters();
        }

        #region Implementation of IHostsDeviceParameters

        /// <summary>
        /// This host always reports itself as writable and as part of the Device family.
        /// </summary>
        bool IHostsDeviceParameters.CanBeWrittenTo { get { return true; } }

        Families IHostsDeviceParameters.Family { get { return Families.Device; } }

        public virtual string ParameterNamePrefix { get { return string.Empty; } }
        public virtual string ParameterNameSuffix { get { return string.Empty; } }

        #endregion

        public bool DeviceParametersReady
        {
            get
            {
                return m_DeviceParametersReady;
            }
            set
            {
                // The event fires only on a real change: setting true twice in a row raises it
                // once.
                if (value != m_DeviceParametersReady)
                {
                    m_DeviceParametersReady = value;
                    DeviceParametersReadyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler DeviceParametersReadyChanged;

        #region Implementation of IHostsAccessibleDeviceParameters

        void IHostsAccessibleDeviceParameters.PerformActionOnDeviceParameters(Action<DeviceParameter> action, Func<DeviceParameter, bool> predicate)
        {
            // Null parameters are removed before the predicate runs, so the predicate never sees
            // null; the action runs in the order of Parameters.
            foreach (var parameter in Parameters.WhereNotNull().Where(predicate))
            {
                action(parameter);
            }
        }

        #endregion

    }

    public abstract class PriroraDeviceClassification : DanteDeviceClassification
    {
        protected PriroraDeviceClassification(string name) :
            base(name)
        {
        }

        /// <summary>
        /// The same manufacturer id applies to every subclass.
        /// </summary>
        private static readonly string m_ManufacturesId = "PRIRORA";
        public override string ManufacturerId =>  m_ManufacturesId;
    }

    public static class SubHostIdExtensions
    {
        /// <summary>
        /// Only Audio, Aes and Gpi have a channel type of their own; Temperature, Fan, Psu and any
        /// other value give Undefined.
        /// </summary>
        public static RestrictedChannelType ToRestrictedChannelType(
            this SubHostId subHostId)
        {
            switch (subHostId)
            {
            case SubHostId.Audio:
                return RestrictedChannelType.Audio;
            case SubHostId.Aes:
                return RestrictedChannelType.AES;
            case SubHostId.Gpi:
                return RestrictedChannelType.GPI;
            default:
                return RestrictedChannelType.Undefined;
            }
        }
    }

    /// <summary>
    /// An immutable pair that asserts both references are non-null.
    /// </summary>
    public sealed class TemperatureSensorEventArgs : EventArgs
    {
        #region Fields

        private readonly DanteDeviceDriver m_DeviceDriver;
        private readonly TemperatureSensorDriver m_DeviceSensorDriver;

        #endregion

        #region Constructors

        public TemperatureSensorEventArgs(DanteDeviceDriver deviceDriver, TemperatureSensorDriver sensorDriver)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(sensorDriver != null, "sensorDriver != null");

            m_DeviceDriver = deviceDriver;
            m_DeviceSensorDriver = sensorDriver;
        }

        #endregion

        #region Public Properties

        public DanteDeviceDriver DeviceDriver => m_DeviceDriver;
        public TemperatureSensorDriver SensorDriver => m_DeviceSensorDriver;

        #endregion
    }

    public class TemperatureSensorMonitor
    {
        #region Constructors

        private TemperatureSensorMonitor()
        {
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// Lazy creates the single instance on first access to Instance; with its default mode,
        /// concurrent first calls still create only one instance.
        /// </summary>
        private static readonly Lazy<TemperatureSensorMonitor> m_instance = new Lazy<TemperatureSensorMonitor>(() => new TemperatureSensorMonitor());

        public static TemperatureSensorMonitor Instance => m_instance.Value;

        #endregion

        #region Perivate  Properties & Members

        public void RegisterTemperatureSensorDriver(TemperatureSensorDriver temperatureDriver, DanteDeviceDriver deviceDriver)
        {
            var tempParameter = temperatureDriver.ValueInCelciusParameter;
            // Dictionary.Add throws for a sensor that is already registered, and that happens
            // before the handler is attached, so a repeat registration adds no second
            // subscription.
            m_SensorToDeviceMap.Add(temperatureDriver, deviceDriver);
            tempParameter.FormattedValueUpdated += PublishFormattedStringChanged;
        }

        private void PublishFormattedStringChanged(object sender, EventArgs e)
        {
            // Acts only when the sender is an IntDeviceParameter whose Host is a
            // TemperatureSensorDriver.
            if (sender is IntDeviceParameter int32DeviceParameter)
            {
                if (int32DeviceParameter.Host is TemperatureSensorDriver driver)
                {
                    // The indexer throws KeyNotFoundException when the parameter's host is not a
                    // sensor registered through RegisterTemperatureSensorDriver.
                    var deviceDriver = m_SensorToDeviceMap[driver];
                    DeviceTemperatureUpdated_CommandFormat(deviceDriver, driver);
                }
            }
        }

        public event EventHandler<TemperatureSensorEventArgs> DeviceTemperatureChanged;

        /// <summary>
        /// Keyed by sensor, so each sensor maps to one device, while several sensors may map to the
        /// same device.
        /// </summary>
        private readonly Dictionary<TemperatureSensorDriver, DanteDeviceDriver> m_SensorToDeviceMap = new Dictionary<TemperatureSensorDriver, DanteDeviceDriver>();

        private void DeviceTemperatureUpdated_CommandFormat(DanteDeviceDriver deviceDriver, TemperatureSensorDriver temperatureDriver)
        {
            // A new event-args object is created for each update, carrying the device and the
            // sensor that changed.
            DeviceTemperatureChanged?.Invoke(this, new TemperatureSensorEventArgs(deviceDriver, temperatureDriver));
        }
        #endregion
    }
}
