/*
 * Connects device drivers to assigner functions and parameter controllers, and keeps displays in
 * step with device state. DriverComposer puts component factories into the singleton
 * DeviceControlComponentFactoryRegistry. Each DeviceController builds one component per factory
 * when it is constructed, so factories must be registered before any controller exists. Setting
 * DeviceController.Device releases the old driver's parameters and channels, connects the new
 * driver's, and then hands the driver to every component, which pushes new values to its displays.
 * The settings assigner functions listen to DeviceCollection events, forward settings to displays,
 * and apply incoming settings back to a device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IODevice.GenericControl;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.GenericFunctions;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    /// <summary>
    ///     Sends lists of integers to the displays of an assigner function.
    /// </summary>
    class IntListAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// The function starts with an empty list as its value, takes no input and reports its
        /// output as unavailable.
        /// </summary>
        public IntListAssignerFunction(AssignerRegularity regularity)
            :base(CreateFunctionId(regularity), DisplayAs.SingleUnreadEmail, EmptyList, InputValidity.NotApplicable, OutputValidity.Unavailable)
        {
            
        }
        
        #region Properties

        /// <summary>
        /// Shared by every instance as the initial value; it is created once, when the class is
        /// first used.
        /// </summary>
        private static readonly IntListValueEventArgs EmptyList = new IntListValueEventArgs(new List<int>());

        /// <summary>
        /// The id name is the regularity's string form, its regularity is always
        /// DeviceClassification and its number is 0, so two instances built from the same
        /// regularity get identical ids.
        /// </summary>
        private static FunctionId CreateFunctionId(AssignerRegularity regularity)
        {
            return new FunctionId(regularity.ToString(), AssignerRegularity.DeviceClassification, 0);
        }

        #endregion

        #region AssignerLib.AssignerFunction Members

        public void SendValues(IEnumerable<int> values)
        {
            // ToList copies the sequence at call time, so later changes to the caller's source do
            // not alter what the displays received.
            this.SendToDisplays(new IntListValueEventArgs(values.ToList()));
        }

        /// <summary>
        /// Input is discarded; values only flow out through SendValues.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
        #endregion
    }

    /// <summary>
    /// The constructor argument is accepted and dropped; the attribute stores nothing.
    /// </summary>
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Changes device settings when a signal is received.
    /// </summary>
    public sealed class ChangeDeviceSettingsAssignerFunction : AssignerFunction
    {
        /// <summary>
        /// One tracer is shared by all instances of this function.
        /// </summary>
        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("ChangeDeviceSettingsAssignerFunction", SourceLevels.Information);

        private readonly DeviceCollection deviceCollection;

        public ChangeDeviceSettingsAssignerFunction(AssignerRegularity regularity, int functionRegular, int index, DeviceCollection deviceCollection)
            : base(
                "ChangeDeviceSettings", regularity,
                functionRegular, index,
                DisplayAs.DeviceDoorChime, null)
        {
            this.deviceCollection = deviceCollection;
            // From here on, every settings change in the collection reaches OnSettingsChanged.
            this.deviceCollection.SettingsChanged += OnSettingsChanged;
        }

        /// <summary>
        /// Order per change: trace, report an online or offline transition, then forward the same
        /// index and settings to the displays.
        /// </summary>
        private void OnSettingsChanged(
            object sender, SettingsEventArgs e)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "{0} Announcing {1} on {2}.{3}",
                Id, e.Settings, e.DeviceIndex, e.SettingsIndex);

            ReportOnlineState(e);

            SendToDisplays(new DeviceIOSettingsValueEventArgs
                               {
                                   DeviceIndex = e.DeviceIndex,
                                   Settings = e.Settings,
                                   SettingsIndex = e.SettingsIndex
                               });
        }

        /// <summary>
        /// Only DeviceSettings whose IsOnline has a value produce a message; other settings types,
        /// a null IsOnline or an unknown device index return silently.
        /// </summary>
        private void ReportOnlineState(SettingsEventArgs e)
        {
            var settings = e.Settings as DeviceSettings;
            if (settings == null || !settings.IsOnline.HasValue)
                return;

            var device = deviceCollection.GetDevice(e.DeviceIndex);
            if (device == null)
                return;

            var state = settings.IsOnline.Value ? "has come online" : "has gone offline";
            // The log text uses the device's string form, while the status text quotes name and
            // host, e.g. name Mixer and host stagebox give "Mixer" at "stagebox" has come online.
            var logMessage = device + " " + state;
            var statusMessage = string.Format("\"{0}\" at \"{1}\" {2}", device.Name, device.Host, state);

            // Coming online is logged as Information with a plain status message; going offline is
            // logged as Warning with a warning message.
            if (settings.IsOnline.Value)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, logMessage);
                StatusBar.SendMessage(new StatusMsgEventArgs(statusMessage));
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, logMessage);
                StatusBar.SendMessage(new WarningMsgEventArgs(statusMessage));
            }
        }

        /// <summary>
        /// Only DeviceIOSettingsValueEventArgs is accepted; any other type throws
        /// ArgumentException, and an unknown device index is ignored without a message.
        /// </summary>
        protected override void Input(ValueEventArgs valueEventArgs)
        {
            var args = valueEventArgs as DeviceIOSettingsValueEventArgs;
            if (args != null)
            {
                try
                {
                    var device = deviceCollection.GetDevice(args.DeviceIndex);
                    if (device != null)
                    {
                        // A false result from ApplySettings is reported to the status bar and
                        // trace but does not throw.
                        if (!device.ApplySettings(args.SettingsIndex, args.Settings))
                        {
                            StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Failed to apply settings to device."));
                            Tracer.TraceEvent(
                                TraceEventType.Error, 0, "{0} Failed to apply settings to device", this);
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Failed to apply settings to device."));
                    Tracer.TraceEvent(
                        TraceEventType.Error, 0,
                        "{0} Failed to apply settings to device with {1}", this, ex);
                    // After the error is reported, the exception is rethrown with its original
                    // stack trace to the caller of Input.
                    throw;
                }
            }
            else throw new ArgumentException("Unexpected event args type", "valueEventArgs");
        }
    }
}

namespace IODevice.GenericControl
{
    /// <summary>
    /// Holds the parameters of all channels that share one channel number, keyed by channel object,
    /// and connects them to a range controller owned by this group.
    /// </summary>
    sealed class ChannelParameterGroup
    {
        readonly ParameterRangeController parameterRangeController;
        readonly object syncRoot = new object();
        readonly Dictionary<PRIRORA.IODevice.DeviceIO, ReadOnlyDistinctCollection<Parameter>> channelParameters = new Dictionary<PRIRORA.IODevice.DeviceIO, ReadOnlyDistinctCollection<Parameter>>();

        public ChannelParameterGroup(FunctionIdFactory functionIdFactory)
        {
            parameterRangeController = new ParameterRangeController(functionIdFactory);
        }

        public void AddChannel(PRIRORA.IODevice.DeviceIO channel)
        {
            // Parameters are extracted outside the lock, so this also runs for a channel that is
            // then rejected as a duplicate.
            var parameters = channel.ExtractNetParameters();
            lock (syncRoot)
            {
                // Adding the same channel twice throws and leaves the earlier entry and its
                // connected parameters unchanged.
                if (channelParameters.ContainsKey(channel))
                    throw new ArgumentException("Channel has previously been added already.", "channel");

                channelParameters[channel] = parameters;

                parameterRangeController.ConnectParameters(channel.ParameterisedNetDomain, parameters);
            }
        }

        /// <summary>
        /// Returns false for a channel that was never added; otherwise it disconnects the
        /// parameters and removes the entry.
        /// </summary>
        public bool RemoveChannel(PRIRORA.IODevice.DeviceIO channel)
        {
            lock (syncRoot)
            {
                ReadOnlyDistinctCollection<Parameter> parameters;
                if (!channelParameters.TryGetValue(channel, out parameters)) return false;
                // Disconnects the same collection that AddChannel stored, not a freshly extracted
                // one.
                parameterRangeController.DisconnectParameters(parameters);
                channelParameters.Remove(channel);
            }
            return true;
        }

    }
}


namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    ///     A parameter controller that clears attention LEDs using a <see cref="BoolGenericFunction" />.
    /// </summary>
    public sealed class ClearAttentionLedsParameterController : BoolParameterController
    {
        /// <summary>
        /// Four names of increasing length, handed to ClearAttentionFunction as its display names.
        /// </summary>
        static readonly string[] DisplayNames = {"ClAt", "Clear", "Clear Att", "Clear Attention"};

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClearAttentionLedsParameterController" /> class.
        /// </summary>
        /// <param name="functionRegularity"> The function type. </param>
        /// <param name="functionName"> The human- or machine-readable name that uniquely identifies the function. </param>
        /// <param name="functionRegular">
        ///     The zero-based index of the function within the list of functions having the supplied <paramref name="functionRegularity"/>.
        /// </param>
        /// <param name="functionIndex">
        ///     The zero-based index of the controlled function.
        /// </param>
        public ClearAttentionLedsParameterController(
            string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
            : this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex))
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClearAttentionLedsParameterController" /> class.
        /// </summary>
        /// <param name="functionId">
        ///     The <see cref="FunctionId"/> object that encapsulates all the args required for creating a type 
        ///     of params controller.
        /// </param>
        public ClearAttentionLedsParameterController(FunctionId functionId)
            : base(new ClearAttentionFunction(functionId))
        {
        }

        /// <summary>
        ///     A <see cref="BoolGenericFunction" /> that resets itself to false after each hardware update.
        /// </summary>
        [Storage("None"), Grouping("MasterSetsSlaves")]
        sealed class ClearAttentionFunction : BoolParameterControlBoolGenericFunction
        {
            #region Constructors

            /// <summary>
            /// The function starts at false and is shown in the auto section.
            /// </summary>
            public ClearAttentionFunction(FunctionId functionId)
                : base(functionId, DisplayNames, AutoSection.Shown, false)
            {
            }

            #endregion

            #region Control Surface Overrides

            /// <summary>
            /// Acts as a momentary trigger: once the base class has sent a true value to the
            /// hardware, the value is set back to false with UserInput as its origin.
            /// </summary>
            protected override void UpdateHardware()
            {
                base.UpdateHardware();

                if (CurrentBoolValue.BoolValue)
                    SetValue(BoolValueEventArgs.False, false, FunctionNewValueOrigin.UserInput);
            }
            #endregion
        }
    }
}



namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    ///     Registers class factories for functions.
    /// </summary>
    public static class DriverComposer
    {
        /// <summary>
        ///     Registers factories for assigner function creation.
        /// </summary>
        public static void ComposeDriver()
        {
            // Must run before any DeviceController is constructed, because controllers read the
            // factory list once; calling it again adds the same three kinds again, and each
            // controller would then build two components of each kind.
            DeviceControlComponentFactoryRegistry.Instance.RegisterFactories(
                new DeviceClassificationAssignerFunction.Factory(),
                new DeviceIsOnlineAssignerFunction.Factory(),
                new DeviceNameAssignerFunction.Factory()
            );
        }
    }
}



namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    /// Sends the settings of all devices whenever the collection or any device's settings change.
    /// </summary>
    public sealed class ConflictingDevicesSettingsAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly DeviceCollection deviceCollection;

        /// <summary>
        /// The base starts from a snapshot of the current settings of all devices.
        /// </summary>
        public ConflictingDevicesSettingsAssignerFunction(AssignerRegularity regularity, int regular, int index, DeviceCollection deviceCollection)
            : base(
                "ConflictingDevicesSettings", regularity,
                regular, index,
                DisplayAs.DeviceDoorChime,
                new DevicesSettingsValueEventArgs(deviceCollection.Settings().ToArray()))
        {
            this.deviceCollection = deviceCollection;
            this.deviceCollection.CollectionChanged += OnCollectionChanged;
            this.deviceCollection.SettingsChanged += OnSettingsChanged;
            // Sends once right after subscribing, so the displays get the current state even if no
            // event ever fires.
            UpdateControl();
        }

        /// <summary>
        /// Any add or remove in the collection resends the settings of every device.
        /// </summary>
        private void OnCollectionChanged(
            object sender, EventArgs e)
        {
            UpdateControl();
        }

        /// <summary>
        /// The event data is ignored: a change to one device still resends the whole array.
        /// </summary>
        private void OnSettingsChanged(
            object sender, SettingsEventArgs e)
        {
            UpdateControl();
        }

        private void UpdateControl()
        {
            // ToArray makes a fresh snapshot on each update.
            SendToDisplays(
                new DevicesSettingsValueEventArgs(
                    deviceCollection.Settings().ToArray()));
        }
    }
}


namespace IODevice.GenericControl
{
    /// <summary>
    ///     Presents the classification of the controlled device.
    /// </summary>
    class DeviceClassificationAssignerFunction : AssignerFunction, PRIRORA.IODevice.GenericControl.IDeviceControlComponent
    {
        /// <summary>
        /// Null means no device is attached; the displays then show an empty classification.
        /// </summary>
        private PRIRORA.IODevice.DeviceDriverBase deviceDriver;

        public DeviceClassificationAssignerFunction(AssignerRegularity regularity, int regular)
            : base(new FunctionId("DeviceClassification", regularity, regular),
            DisplayAs.DeviceDoorDevice,
            new ClassificationsValueEventArgs(),
            InputValidity.NotApplicable,
            OutputValidity.Unavailable)
        {
        }


        #region IDeviceControlComponent Interface

        /// <summary>
        /// Assigning the same reference does nothing; otherwise the displays get the driver's
        /// Classification, or an empty value when the driver is null.
        /// </summary>
        public PRIRORA.IODevice.DeviceDriverBase DeviceDriver
        {
            get
            {
                return deviceDriver;
            }
            set
            {
                if (deviceDriver == value) return;
                deviceDriver = value;
                SendToDisplays(
                    deviceDriver == null
                        ? new ClassificationsValueEventArgs()
                        : new ClassificationsValueEventArgs(deviceDriver.Classification));
            }
        }
        #endregion

        #region Assigner functionn Overrides

        /// <summary>
        /// The classification follows DeviceDriver only; displays cannot change it.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // ignored
        }

        #endregion

        #region Nested type: Factory

        /// <summary>
        /// DeviceController calls Build with its own regularity and one-based regular number.
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent
        {
            #region IBuildsDeviceControlComponent Members

            /// <summary>
            /// Build is an explicit interface implementation, so it can be called only through
            /// IBuildsDeviceControlComponent.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int regular)
            {
                return new DeviceClassificationAssignerFunction(regularity, regular);
            }
            #endregion
        }

        #endregion
    }
}

namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    ///     Represents  device that is attached to the current machine using a particular connection.
    /// </summary>
    public sealed class DeviceController
    {
        /// <summary>
        /// One component per factory that was registered when the controller was constructed; the
        /// array never changes afterwards.
        /// </summary>
        readonly IDeviceControlComponent[] components;
        readonly object syncRoot = new object();
        readonly AssignerRegularity regularity;
        /// <summary>
        /// Maps channel number to its group; groups are created on first use and stay in the map
        /// after their channels are removed, so they are reused when a device with the same numbers
        /// attaches.
        /// </summary>
        readonly Dictionary<int, ChannelParameterGroup> channelGroups = new Dictionary<int, ChannelParameterGroup>();
        readonly int regular;
        readonly ParameterRangeController parameterRangeController;
        DeviceDriverBase device;

        internal DeviceController(AssignerRegularity regularity, int index)
        {
            // The index is zero-based; regular is one-based, so index 0 gives regular 1.
            PriroraAssert.Assert(index >= 0);
            this.regularity = regularity;
            regular = index + 1;
            // ToArray takes a snapshot of the registry, so factories registered after this point
            // are not seen by this controller.
            components =
                DeviceControlComponentFactoryRegistry.Instance.Factories.Select(BuildComponent).ToArray();
            // Device-level parameters use channel number 0, the default of
            // CreateFunctionIdFactory.
            parameterRangeController = new ParameterRangeController(CreateFunctionIdFactory());
        }

        public ParameterController GetParameterControllerForParameter(PRIRORA.IONet.Parameters.Parameter parameter)
        {
            // The lock keeps lookups from interleaving with a device swap in the Device setter.
            lock (syncRoot)
            {
                return parameterRangeController.GetParameterControllerForParameter(parameter);
            }
        }
        public DeviceDriverBase Device
        {
            get
            {
                lock (syncRoot)
                {
                    return device;
                }
            }
            // Setting the same reference does nothing; otherwise the old driver's parameters and
            // channels are released before the new driver's are connected, and components are told
            // last, all under the lock.
            internal set
            {
                lock (syncRoot)
                {
                    if (device == value) return;
                    if (device != null)
                    {
                        DisconnectDevice(device);
                        // SelectAllIO is queried again on the old driver, and its channels are
                        // matched by object within their groups.
                        RemoveChannels(device.SelectAllIO());
                    }

                    device = value;

                    if (device != null)
                    {
                        ConnectDevice(device);
                        AddChannels(device.SelectAllIO());
                    }

                    UpdateComponents();
                }
            }
        }

        /// <summary>
        /// For example, regular 3 and channel 5 give FunctionIdFactory(regularity, 3, 5);
        /// device-level ids use channel 0.
        /// </summary>
        private FunctionIdFactory CreateFunctionIdFactory(int channelNumber = 0)
        {
            return new FunctionIdFactory(regularity, regular, channelNumber);
        }

        private void UpdateComponents()
        {
            // Every component receives the same driver, or null when the device was detached.
            foreach (var builder in components)
                builder.DeviceDriver = device;
        }

        private void ConnectDevice(DeviceDriverBase driver)
        {
            PriroraAssert.Assert(driver != null);
            // NetHost is cast to Domain; a host of any other type throws InvalidCastException
            // here.
            parameterRangeController.ConnectParameters((Domain)driver.NetHost, driver.GetNetParameters());
        }

        private void DisconnectDevice(DeviceDriverBase driver)
        {
            PriroraAssert.Assert(driver != null);
            parameterRangeController.DisconnectParameters(driver.GetNetParameters());
        }

        private void AddChannels(IEnumerable<DeviceIO> channels)
        {
            PriroraAssert.Assert(channels != null);
            // Channels with the same Number share one group, e.g. two channels numbered 1 both go
            // into group 1.
            foreach (var entry in channels.GroupBy(c => c.Number))
            {
                ChannelParameterGroup group;
                if (!channelGroups.TryGetValue(entry.Key, out group))
                {
                    var key = entry.Key;
                    // A new group gets a FunctionIdFactory carrying its channel number, so its
                    // function ids differ from those of other channel numbers.
                    channelGroups[key] = group = new ChannelParameterGroup(CreateFunctionIdFactory(key));
                }

                // A channel already in its group throws ArgumentException, which propagates out of
                // the Device setter.
                foreach (var channel in entry)
                    group.AddChannel(channel);
            }
        }

        private void RemoveChannels(IEnumerable<DeviceIO> channels)
        {
            PriroraAssert.Assert(channels != null);
            {
                foreach (var entry in channels.GroupBy(c => c.Number))
                {
                    ChannelParameterGroup group;
                    // Channel numbers without a group are skipped, and RemoveChannel's false
                    // result for unknown channels is ignored.
                    if (channelGroups.TryGetValue(entry.Key, out group))
                    {
                        foreach (var channel in entry)
                            group.RemoveChannel(channel);
                    }
                }
            }
        }

        private IDeviceControlComponent BuildComponent(IBuildsDeviceControlComponent factory)
        {
            // Used as the Select selector in the constructor, so each factory builds its component
            // with this controller's regularity and regular number.
            return factory.Build(regularity, regular);
        }
    }
}



namespace PRIRORA.IODevice.GenericControl
{
    /// <summary>
    ///     Represents is a singleton class that provides class factories for functions.
    /// </summary>
    public sealed class DeviceControlComponentFactoryRegistry
    {
        /// <summary>
        /// Lazy in its default mode creates the single instance on first access, even when several
        /// threads ask at once.
        /// </summary>
        private static readonly Lazy<DeviceControlComponentFactoryRegistry> LazyInstance =
            new Lazy<DeviceControlComponentFactoryRegistry>(() => new DeviceControlComponentFactoryRegistry());

        private readonly object syncRoot = new object();
        /// <summary>
        /// The capacity of 2 is only a starting size; the list grows as more factories are added.
        /// </summary>
        private readonly List<IBuildsDeviceControlComponent> factories = new List<IBuildsDeviceControlComponent>(2);

        private DeviceControlComponentFactoryRegistry()
        {
        }

        public static DeviceControlComponentFactoryRegistry Instance
        {
            get { return LazyInstance.Value; }
        }

        public void RegisterFactories(params IBuildsDeviceControlComponent[] functionFactories)
        {
            // Registers each factory in argument order through RegisterFactory.
            functionFactories.ForEach(RegisterFactory);
        }

        /// <summary>
        ///     Registers a controller function factory for creation of those functions.
        /// </summary>
        /// <param name="functionFactory">A factory for creation of a particular type of control function.
        ///     The factory must implement <see cref="IBuildsDeviceControlComponent" />.</param>
        public void RegisterFactory(IBuildsDeviceControlComponent functionFactory)
        {
            PriroraAssert.Assert(functionFactory != null);
            lock (syncRoot)
            {
                // No duplicate check: registering the same factory twice makes controllers build
                // two components from it.
                factories.Add(functionFactory);
            }
        }

        /// <summary>
        /// The lock covers only handing out the list itself, so enumeration happens outside it;
        /// DeviceController copies it with ToArray at once.
        /// </summary>
        public IEnumerable<IBuildsDeviceControlComponent> Factories
        {
            get
            {
                lock (syncRoot)
                {
                    return factories;
                }
            }
        }
    }
}


namespace IODevice.GenericControl
{
    static partial class DeviceDriverExtensions
    {
        /// <summary>
        /// Builds a new collection on each call from the NetParameter of every driver parameter.
        /// </summary>
        public static ReadOnlyDistinctCollection<Parameter> GetNetParameters(this PRIRORA.IODevice.DeviceDriverBase driver)
        {
            PriroraAssert.Assert(driver != null);

            return new ReadOnlyDistinctCollection<Parameter>(
                driver.Parameters.Select(p => p.NetParameter));
        }
    }
}
