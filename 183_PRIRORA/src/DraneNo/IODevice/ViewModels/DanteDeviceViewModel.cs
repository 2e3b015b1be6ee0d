/*
 * Abstract base for Dante device view models. The constructor creates eight child controls (online
 * and browsed LEDs, IP list, manufacturer and model labels, sample rate, name, SNMP switch),
 * registers them as children, and exposes each through an assignable-control property. Load hooks
 * the name control so every edit reruns the validity check and raises a DisplayName change, and
 * Dispose removes that hook and clears IsValidChanged. Optional features are reported by checking
 * which capability interfaces the concrete subclass implements, and the classification comes from
 * a DeviceClassificationAttribute on the instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using LabelDisplayViewModel = PRIRORA.UIFramework.Assigner.LabelDisplayViewModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    #region Usings

    using IODeviceClassification = PRIRORA.NetworkTypes.IODevice.Classification;

    #endregion Usings

    public abstract class DanteDeviceViewModel : ContainerViewModel, IHasIpAddresses
    {
        #region Constructors

        protected DanteDeviceViewModel()
        {
            // Each field is assigned inside the argument list, so the fields are set and the
            // children registered in one step.
            AddChildren(IsOnlineViewModel = new LedAssignerControlViewModel(),
                HasBeenBrowsedViewModel = new LedAssignerControlViewModel(),
                IpAddressesViewModel = new StringListAssignerControlViewModel(),
                ManufacturerViewModel = new LabelDisplayViewModel(),
                ModelViewModel = new LabelDisplayViewModel(),
                SampleRateViewModel = new SampleRateAssignerControlViewModel(),
                NameViewModel = new ValueDisplayStringViewModel(),
                IsPublishingSnmpViewModel = new LedSwitchAssignerControlViewModel());
        }

        #endregion Constructors

        #region Instance Fields

        #region Assigner
        /// <summary>
        /// Constant DanteDevices regularity made available to subclasses.
        /// </summary>
        protected const AssignerRegularity Regularity = AssignerRegularity.DanteDevices;
        #endregion Assigner

        private readonly LedAssignerControlViewModel IsOnlineViewModel;
        private readonly LedAssignerControlViewModel HasBeenBrowsedViewModel;
        private readonly StringListAssignerControlViewModel IpAddressesViewModel;
        private readonly LabelDisplayViewModel ManufacturerViewModel;
        private readonly LabelDisplayViewModel ModelViewModel;
        private readonly SampleRateAssignerControlViewModel SampleRateViewModel;
        private readonly ValueDisplayStringViewModel NameViewModel;
        private readonly LedSwitchAssignerControlViewModel IsPublishingSnmpViewModel;

        #endregion Instance Fields

        #region Events

        public event EventHandler IsMarkedHiddenInMainViewChanged;
        /// <summary>
        /// Raised from the IsValid setter and cleared on Dispose, which drops every subscriber.
        /// </summary>
        public event EventHandler IsValidChanged;

        #endregion Events

        #region Methods

        #region Static Methods

        /// <summary>
        /// Builds a read-only collection by calling buildOne for 1 through count, so items are
        /// numbered from one. For example, count 3 calls buildOne(1), buildOne(2) and buildOne(3),
        /// count 0 gives an empty collection, and a negative count makes Enumerable.Range throw.
        /// </summary>
        protected static ReadOnlyObservableCollection<T> BuildCollection<T>(int count, Func<int, T> buildOne)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, count).Select(buildOne)));
        }

        #endregion Static Methods

        #region Instance Methods

        /// <summary>
        /// Defaults to the classification's friendly name; an override also changes DeviceType,
        /// ShortDisplayName and DisplayName.
        /// </summary>
        protected virtual string UserFriendlyClassification
        {
            get { return Classification.UserFriendlyName; }
        }

        /// <summary>
        /// Sets IsValid to true only when the name control exists and holds non-empty input text;
        /// whitespace counts as text.
        /// </summary>
        private void ValidityCheck()
        {
            var sv = Name;
            IsValid = sv != null && !string.IsNullOrEmpty(sv.InputText);
        }

        protected virtual void OnIsValidChanged()
        {
            if (IsValidChanged != null)
                IsValidChanged(this, EventArgs.Empty);
        }

        #region Overrides

        public override void Load()
        {
            // Base loading runs first, and the name control is then expected to exist. The
            // validity check runs once here so IsValid reflects the current name before any edit.
            base.Load();
            var name = Name;
            PriroraAssert.Assert(name != null, "name is null.");
            name.InputTextChanged += NameInputTextChanged;
            ValidityCheck();
        }

        private void NameInputTextChanged(object sender, EventArgs e)
        {
            ValidityCheck();
            OnPropertyChanged("DisplayName"); // Name might effect display name
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed cleanup happens only when disposing, and base.Dispose still runs in
                // finally even if unhooking throws.
                if (disposing)
                {
                    //events are delegates and they hold references to the object the are enclosed in, so the subscribers wont be GC'ed
                    IsValidChanged = null;
                    // Unsubscribing is harmless even if Load never subscribed.
                    Name.InputTextChanged -= NameInputTextChanged;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Overrides

        #endregion Instance Methods

        #endregion Methods

        #region Properties

        #region Instance Properties

        #region Properties I Hate
        /// <summary>
        /// Set internally; the classification handler writes the device slot here before
        /// registering the model.
        /// </summary>
        public int Index { get; internal set; }
        public string DeviceType { get { return UserFriendlyClassification; } }
        #endregion Properties I Hate

        #region Basic Information

        #region Visualization
        private bool _isValid;
        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                // A change raises IsValidChanged first, then PropertyChanged for IsValid; setting
                // the same value raises neither.
                if (_isValid == value) return;
                _isValid = value;
                OnIsValidChanged();
                OnPropertyChanged("IsValid");
            }
        }

        private bool _isMarkedHiddenInMainView;
        public bool IsMarkedHiddenInMainView
        {
            get { return _isMarkedHiddenInMainView; }
            // Public setter; a real change raises PropertyChanged and then
            // IsMarkedHiddenInMainViewChanged.
            set
            {
                if (_isMarkedHiddenInMainView == value) return;
                _isMarkedHiddenInMainView = value;
                OnPropertyChanged("IsMarkedHiddenInMainView");

                if(IsMarkedHiddenInMainViewChanged != null)
                    IsMarkedHiddenInMainViewChanged(this, EventArgs.Empty);
            }
        }

        private bool _isFilteredOut;
        public bool IsFilteredOut
        {
            get { return _isFilteredOut; }
            set
            {
                if (_isFilteredOut == value) return;
                _isFilteredOut = value;
                OnPropertyChanged("IsFilteredOut");
            }
        }

        #endregion Visualization

        /// <summary>
        /// Reads the classification from a DeviceClassificationAttribute on this instance through
        /// AttributeHelpers, and is virtual so subclasses can replace the lookup.
        /// </summary>
        public virtual IODeviceClassification Classification { get { return AttributeHelpers.GetValueFromAttribute<DeviceClassificationAttribute, IODeviceClassification>(this, attribute => attribute.Classification); } }

        /// <summary>
        /// Each getter returns the child created in the constructor and is tagged with an
        /// AssignableControl attribute carrying two identifiers.
        /// </summary>
        [AssignableControl("IsOnlineLed", "DeviceIsOnline")]
        public LedAssignerControlViewModel IsOnline { get { return IsOnlineViewModel; } }
        [AssignableControl("HasBeenBrowsed", "DeviceHasBeenBrowsed")]
        public LedAssignerControlViewModel HasBeenBrowsed { get { return HasBeenBrowsedViewModel; } }
        [AssignableControl("IpAddresses", "DeviceIpAddresses")]
        public StringListAssignerControlViewModel IpAddresses { get { return IpAddressesViewModel; } }
        [AssignableControl("Manufacturer", "DeviceManufacturer")]
        public LabelDisplayViewModel Manufacturer { get { return ManufacturerViewModel; } }
        [AssignableControl("Model", "DeviceModel")]
        public LabelDisplayViewModel Model { get { return ModelViewModel; } }
        [AssignableControl("SampleRate", "DeviceSampleRate")]
        public SampleRateAssignerControlViewModel SampleRate { get { return SampleRateViewModel; } }
        [AssignableControl("Name", "DeviceName")]
        public ValueDisplayStringViewModel Name { get { return NameViewModel; } }     
        [AssignableControl("IsPublishingSnmp", "IsDevicePublishingSnmp")]
        public LedSwitchAssignerControlViewModel IsPublishingSnmp { get { return IsPublishingSnmpViewModel; } }

        #endregion Basic Information

        #region Derived and Synthetic

        /// <summary>
        /// Joins the friendly classification and the name text. For example, "Box" with the name
        /// "Left" gives "Box - Left", and DisplayName then gives "Net I/O Box - Left".
        /// </summary>
        public string ShortDisplayName { get { return UserFriendlyClassification + " - " + Name.InputText; } }
        public string DisplayName { get { return @"Net I/O " + ShortDisplayName; } }

        #endregion Derived and Synthetic

        #region Possible Features

        /// <summary>
        /// Each feature flag is true when the concrete instance implements the matching interface,
        /// except HasSampleRate, which is always true.
        /// </summary>
        public bool IsOwnable { get { return this is IOwnable; } }
        public bool HasChannels { get { return this is IHasChannels; } }
        public bool HasAesChannels { get { return this is IHasAesChannels; } }
        public bool HasChannelSwitches { get { return this is IHasChannelSwitches; } }
        public bool HasGpio { get { return this is IHasGpio; } }
        public bool HasPsus { get { return this is IHasPsus; } }
        public bool HasFans { get { return this is IHasFans; } }
        public bool HasTemperatureSensors { get { return this is IHasTemperatureSensors; } }
        public bool HasOperatingLevel { get { return this is IHasOperatingLevel; } }
        public bool HasAutoPad { get { return this is IHasAutoPad; } }
        public bool HasSampleRate { get { return true; } }
        public bool HasDanteModules { get { return this is IHasDanteModules; } }
        public bool HasRecalibrateAll { get { return this is Interfaces.Device.IHasRecalibrateAll; } }
        public bool HasDeviceProtect { get { return this is Interfaces.Device.IHasDeviceProtect; } }
        public bool IsResettable { get { return this is IResettable; } }

        #endregion Possible Features

        #endregion Instance Properties

        #endregion Properties
    }
}
