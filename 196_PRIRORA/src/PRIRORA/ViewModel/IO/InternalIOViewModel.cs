using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.IODevice.StageBox;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.IO.Device;
using PRIRORA.ViewModel.SystemCapabilities;
using PRIRORA.UtilsLib;
using ModelViewModel = PRIRORA.ViewModel.SystemCapabilities.ModelViewModel;

namespace PRIRORA.ViewModel.IO
{
    /// <summary>
    /// View model type which represents an instance of the core's internal I/O.
    /// </summary>
    public sealed class InternalIOViewModel : DeviceElementViewModel, IHasParameterValueDisplayString
    {
        /// <summary>
        /// One-based internal I/O index.
        /// </summary>
        private readonly int index;

        /// <summary>
        /// Value indicating whether the device I/O instances have been created.
        /// </summary>
        private bool hasBeenLoaded;

        #region Child view models.

        /// <summary>
        /// Instance of <see cref="IsFitted"/>.
        /// </summary>
        private LedAssignerControlViewModel m_isFitted;

        /// <summary>
        /// Gets a value indicating whether the internal I/O is fitted.
        /// </summary>
        public LedAssignerControlViewModel IsFitted
        {
            get { return m_isFitted; }
            private set { m_isFitted = value; }
        }

        /// <summary>
        /// Instance of <see cref="Settings"/>.
        /// </summary>
        private SettingsViewModel m_settings;

        /// <summary>
        /// Gets the available I/O settings descriptions.
        /// </summary>
        public SettingsViewModel Settings
        {
            get { return m_settings; }
            private set { m_settings = value; }
        }

        /// <summary>
        /// Instance of <see cref="ChangeSettings"/>.
        /// </summary>
        private ChangeSettingsViewModel m_changeSettings;

        /// <summary>
        /// Gets the available I/O set settings description.
        /// </summary>
        public ChangeSettingsViewModel ChangeSettings
        {
            get { return m_changeSettings; }
            private set { m_changeSettings = value; }
        }

        /// <summary>
        /// Instance of <see cref="Firmware"/>.
        /// </summary>
        private PRIRORA.UIFramework.Assigner.Versioning.VersionListAssignerControlViewModel m_firmware;

        /// <summary>
        /// Gets the firmware version control model.
        /// </summary>
        public PRIRORA.UIFramework.Assigner.Versioning.VersionListAssignerControlViewModel Firmware
        {
            get { return m_firmware; }
            private set { m_firmware = value; }
        }

        /// <summary>
        /// Instance of <see cref="AdcGains"/>.
        /// </summary>
        private SelectableRealAssignerControlData[] m_adcGains;

        /// <summary>
        /// Gets gains selected for all Adc inputs.
        /// </summary>
        private SelectableRealAssignerControlData[] AdcGains
        {
            get { return m_adcGains; }
            set { m_adcGains = value; }
        }

        /// <summary>
        /// Instance of <see cref="DacGain"/>.
        /// </summary>
        private SelectableRealAssignerControlData m_dacGain;

        /// <summary>
        /// Gets the DAC gain.
        /// </summary>
        public SelectableRealAssignerControlData DacGain
        {
            get { return m_dacGain; }
            private set { m_dacGain = value; }
        }

        /// <summary>
        /// Instance of <see cref="ClearAttentionLeds"/>.
        /// </summary>
        private LedSwitchAssignerControlViewModel m_clearAttentionLeds;

        /// <summary>
        /// Gets the switch for clearing attention LEDs.
        /// </summary>
        public LedSwitchAssignerControlViewModel ClearAttentionLeds
        {
            get { return m_clearAttentionLeds; }
            private set { m_clearAttentionLeds = value; }
        }

        /// <summary>
        /// Instance of <see cref="SelectedValueDisplayString"/>.
        /// </summary>
        private ValueDisplayStringViewModel m_selectedValueDisplayString;

        /// <summary>
        /// Gets the selected value display string.
        /// </summary>
        public ValueDisplayStringViewModel SelectedValueDisplayString
        {
            get { return m_selectedValueDisplayString; }
            private set { m_selectedValueDisplayString = value; }
        }

        /// <summary>
        /// Instance of <see cref="Adcs"/>.
        /// </summary>
        private ReadOnlyCollection<AdcViewModel> m_adcs;

        /// <summary>
        /// Gets a read-only-collection of children that represent the ADC inputs.
        /// </summary>
        public ReadOnlyCollection<AdcViewModel> Adcs
        {
            get { return m_adcs; }
            private set { m_adcs = value; }
        }

        /// <summary>
        /// Instance of <see cref="Dacs"/>.
        /// </summary>
        private ReadOnlyCollection<DacViewModel> m_dacs;

        /// <summary>
        /// Gets a read-only-collection of children that represent the DAC inputs.
        /// </summary>
        public ReadOnlyCollection<DacViewModel> Dacs
        {
            get { return m_dacs; }
            private set { m_dacs = value; }
        }

        /// <summary>
        /// Instance of <see cref="AesInputPairs"/>.
        /// </summary>
        private ReadOnlyCollection<AesInputPairViewModel> m_aesInputPairs;

        /// <summary>
        /// Gets a read-only-collection of children that represent the AES input pairs.
        /// </summary>
        public ReadOnlyCollection<AesInputPairViewModel> AesInputPairs
        {
            get { return m_aesInputPairs; }
            private set { m_aesInputPairs = value; }
        }

        /// <summary>
        /// Instance of <see cref="AesOutputPairs"/>.
        /// </summary>
        private ReadOnlyCollection<AesOutputPairViewModel> m_aesOutputPairs;

        /// <summary>
        /// Gets a read-only-collection of children that represent the AES output pairs.
        /// </summary>
        public ReadOnlyCollection<AesOutputPairViewModel> AesOutputPairs
        {
            get { return m_aesOutputPairs; }
            private set { m_aesOutputPairs = value; }
        }

        /// <summary>
        /// Instance of <see cref="RouteNames"/>.
        /// </summary>
        private global::ViewModel.InternalIORouteNames m_routeNames;

        /// <summary>
        /// Gets the route names record.
        /// </summary>
        private global::ViewModel.InternalIORouteNames RouteNames
        {
            get { return m_routeNames; }
            set { m_routeNames = value; }
        }

        #endregion // Child view models.

        /// <summary>
        /// Initialises a new instance of the <see cref="InternalIOViewModel"/> type.
        /// </summary>
        /// <param name="index">
        /// One-based internal I/O index.
        /// </param>
        public InternalIOViewModel(int index)
            : base(null)
        {
            // Stored before InitializeInstance runs, because UpdateDisplayName reads Index through
            // IndexAsAlpha and would otherwise see zero.
            this.index = index;

            // Model events.
            ModelViewModel.Instance.CurrentChanged += this.Model_CurrentChanged;

            this.InitializeInstance();
        }

        /// <summary>
        /// Gets the one-based internal I/O index.
        /// </summary>
        public override int Index
        {
            get { return this.index; }
        }

        /// <summary>
        /// Gets the zero-based internal I/O index.
        /// </summary>
        private int IndexInRange
        {
            // Used as the block number for this unit's ranges: index 1 gives 0, index 2 gives 1,
            // so its ADCs start at 16 and its AES pairs at 4.
            get { return this.Index - 1; }
        }

        #region View model class." member methods.

        /// <summary>
        /// Initialises the instance model.
        /// </summary>
        private void InitializeInstance()
        {
            // Create child view models.
            this.UpdateDisplayName();
            // The display name is set first so it is available before any child is added.
            // AddChildren takes the assignments' values, so each property is set and registered in
            // one step.
            base.AddChildren(this.IsFitted = new LedAssignerControlViewModel(),
                             this.Settings = new SettingsViewModel(),
                             this.ChangeSettings = new ChangeSettingsViewModel(),
                             this.Firmware = new PRIRORA.UIFramework.Assigner.Versioning.VersionListAssignerControlViewModel(),
                             this.DacGain = new SelectableRealAssignerControlData(),
                             this.ClearAttentionLeds = new LedSwitchAssignerControlViewModel(),
                             this.SelectedValueDisplayString = new ValueDisplayStringViewModel());
            // One gain control per ADC input, sixteen in all; the same array is handed to
            // CreateAdcs, so the ADC view models share these controls.
            this.AdcGains = Enumerable.Range(1, 16).Select(
                i => new SelectableRealAssignerControlData()).ToArray();
            base.AddChildren(this.AdcGains);
            this.RouteNames = new global::ViewModel.InternalIORouteNames();

            // View model events.
            this.Settings.SettingsChanged += this.Settings_SettingsChanged;
            // Requests raised by sub-instances are forwarded to the ChangeSettings control and not
            // handled here.
            this.RequestChangeSettings += this.RequestChanges;
        }

        #region Event handling.

        /// <summary>
        /// Handles changes to the current system model.
        /// </summary>
        /// <param name="sender">
        /// Event sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void Model_CurrentChanged(object sender, EventArgs e)
        {
            this.UpdateDisplayName();
            this.UpdateDisplayChildrenNames();
        }

        /// <summary>
        /// Handles changes to device settings.
        /// </summary>
        /// <param name="sender">
        /// Event sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void Settings_SettingsChanged(object sender, EventArgs e)
        {
            var sourceSettings = this.Settings.All;
            // An empty settings list is ignored, so the I/O instances stay uncreated until the
            // device reports at least one entry.
            if (sourceSettings.Length == 0)
            {
                return;
            }
            // Only the first entry is used. If it is not InternalIOSettings the cast yields null,
            // which the create and update paths then dereference.
            var first = sourceSettings[0] as InternalIOSettings;
            // The first settings report builds the child instances; later reports only push new
            // values into the existing ones.
            if (this.hasBeenLoaded)
            {
                this.UpdateInstanceItems(first);
            }
            else
            {
                this.CreateInstanceItems(first);
            }
        }

        #endregion // Event handling.

        #region Naming and chidren.

        /// <summary>
        /// Updates the display name according to the connected system model.
        /// </summary>
        private void UpdateDisplayName()
        {
            var name = "Internal";
            var model = ModelViewModel.Instance.Current;
            // Only on these models is the unit name given a letter suffix, e.g. "Internal A" for
            // index 1 and "Internal B" for index 2.
            if ((model == Model.MADI ||
                 model == Model.c12 ||
                 model == Model.c12HD ||
                 model == Model.vc12))
            {
                // IndexAsAlpha throws for any index other than 1 or 2, so on these models an index
                // of 3 or more fails while the name is being built.
                name = name + " " + this.IndexAsAlpha;
            }

            this.Name.Display(name);            
        }

        /// <summary>
        /// Update display names of the children that implement <see cref="IIo"/> by adding default prefixes.
        /// </summary>
        private void UpdateDisplayChildrenNames()
        {
            // Only children that implement IIo take the prefix. Before the instances are created
            // there are none, so a model change does nothing here.
            foreach (var display in this.Children.OfType<IIo>())
            {
                display.ApplyDefaultNamePrefix(this.DefaultIONamePrefix);
            }
        }

        #endregion //  Naming and chidren.

        /// <summary>
        /// Gets the alpha character version of the one-based index for this internal I/O.
        /// </summary>
        private string IndexAsAlpha
        {
            get
            {
                var index = this.Index;
                switch (index)
                {
                    case 1: return "A";
                    case 2: return "B";
                    default:
                        // Only two internal I/O units have letters; any other index is reported
                        // instead of getting a made-up letter.
                        throw new InvalidOperationException("Unsupported internal I/O index " + this.Index);
                }
            }
        }

        /// <summary>
        /// Gets the default prefix for the names of I/O within this internal I/O.
        /// </summary>
        private string DefaultIONamePrefix
        {
            get
            {
                // Derive a default connecter name prefix.
                switch (ModelViewModel.Instance.Current)
                {
                    case Model.MADI:
                    case Model.c12:
                        return this.IndexAsAlpha + " ";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Loads when the settings are loaded for the first time.
        /// </summary>
        /// <param name="settings">
        /// Settings with which to load.
        /// </param>
        private void CreateInstanceItems(InternalIOSettings settings)
        {
            // Guards against adding a second set of children if this is called again after
            // loading.
            if (this.hasBeenLoaded)
            {
                return;
            }
            // The assignments set the four collections before Flatten enumerates them, so the
            // collections and the children added below hold the same instances.
            var all = Enumerables.Flatten<DeviceIOViewModel>(this.Adcs = this.CreateAdcs(settings),
                                            this.Dacs = this.CreateDacs(settings),
                                            this.AesInputPairs = this.CreateAesInputPairs(settings),
                                            this.AesOutputPairs = this.CreateAesOutputPairs(settings));
            foreach (var instance in all)
            {
                base.AddChildDeviceIO(instance);
            }
            // Prefixes can only be applied after the device I/O children exist, and before
            // hasBeenLoaded switches later reports to the update path.
            this.UpdateDisplayChildrenNames();
            this.hasBeenLoaded = true;
        }

        /// <summary>
        /// Creates the ADC I/O instances.
        /// </summary>
        /// <param name="settings">
        /// Settings according to which to create the device I/O instances.
        /// </param>
        /// <returns>
        /// Collection with device I/O instances.
        /// </returns>
        private ReadOnlyCollection<AdcViewModel> CreateAdcs(IHasAdcSettings settings)
        {
            return new ReadOnlyCollection<AdcViewModel>(AdcViewModel.Build(new AdcViewModel.AdcRangeSpecification(settings, this.AdcGains)
            {
                StartIndex = this.IndexInRange * 16,
                RouteNames = this.RouteNames.AdcRouteNames.ToArray()
            }));
        }

        /// <summary>
        /// Creates the DAC I/O instances.
        /// </summary>
        /// <param name="settings">
        /// Settings according to which to create the device I/O instances.
        /// </param>
        /// <returns>
        /// Collection with device I/O instances.
        /// </returns>
        private ReadOnlyCollection<DacViewModel> CreateDacs(IHasDacSettings settings)
        {
            return new ReadOnlyCollection<DacViewModel>(DacViewModel.Build(new DacViewModel.DacRangeSpecification(settings)
            {
                StartIndex = this.IndexInRange * 16,
                RouteNames = this.RouteNames.DacRouteNames.ToArray()
            }));
        }

        /// <summary>
        /// Creates the AES input I/O instances.
        /// </summary>
        /// <param name="settings">
        /// Settings according to which to create the device I/O instances.
        /// </param>
        /// <returns>
        /// Collection with device I/O instances.
        /// </returns>
        private ReadOnlyCollection<AesInputPairViewModel> CreateAesInputPairs(IHasAesInputPairSettings settings)
        {
            return new ReadOnlyCollection<AesInputPairViewModel>(AesInputPairViewModel.Build(new DeviceIOViewModel<AesInputPairSettings>.RangeSpecification(settings.AesInputs)
            {
                StartIndex = this.IndexInRange * 4,
                RouteNames = this.RouteNames.AesInputRouteNames.ToArray()
            }));
        }

        /// <summary>
        /// Creates the AES output I/O instances.
        /// </summary>
        /// <param name="settings">
        /// Settings according to which to create the device I/O instances.
        /// </param>
        /// <returns>
        /// Collection with device I/O instances.
        /// </returns>
        private ReadOnlyCollection<AesOutputPairViewModel> CreateAesOutputPairs(IHasAesOutputPairSettings settings)
        {
            return new ReadOnlyCollection<AesOutputPairViewModel>(AesOutputPairViewModel.Build(new DeviceIOViewModel<AesOutputPairSettings>.RangeSpecification(settings.AesOutputs)
            {
                StartIndex = this.IndexInRange * 4,
                RouteNames = this.RouteNames.AesOutputRouteNames.ToArray()
            }));
        }

        /// <summary>
        /// Updates when the settings are loaded again.
        /// </summary>
        /// <param name="settings">
        /// Settings with which to load.
        /// </param>
        private void UpdateInstanceItems(InternalIOSettings settings)
        {
            // Valid only after CreateInstanceItems has run; before that these collections are
            // null.
            this.Adcs.ProcessSettings(settings.Adcs);
            this.Dacs.ProcessSettings(settings.Dacs);
            this.AesInputPairs.ProcessSettings(settings.AesInputs);
            this.AesOutputPairs.ProcessSettings(settings.AesOutputs);
        }

        /// <summary>
        /// Called when an instance is being loaded.
        /// </summary>
        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope())
            {
                scope.Regularity = AssignerRegularity.InternalIO;
                scope.Regular = this.Index;
                // AdcGains is an array, so Count() here equals its Length of sixteen. The assigner
                // index is one-based, so gains go to indices 1 to 16.
                for (int index = 0; index < this.AdcGains.Count(); ++index)
                {
                    // A child scope per gain adds the input index to the unit's regularity and
                    // one-based index, so every ADC gain can use the same "AdcGain" name.
                    using (var indexScope = new AssignerScope(scope))
                    {
                        indexScope.Index = index + 1;
                        this.AdcGains[index].BuildAssignerControl(indexScope, "AdcGain");
                    }
                }
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { this.IsFitted, "IsFitted" },
                    { this.Settings, "IOSettings" },
                    { this.ChangeSettings, "IOSettingsChange" },
                    { this.Firmware, "Firmware" },
                    { this.ClearAttentionLeds, "ClearAttentionLeds" },
                    { this.SelectedValueDisplayString, "ParamDisplay" },
                    { this.DacGain, "DacGain" }
                });

                // Route names are built inside the same unit scope so that they address this
                // internal I/O.
                this.RouteNames.DeployAddin(scope);
            }
        }

        /// <summary>
        /// Releases the resource(s) acquired by this instance.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> if explicitly disposing; <c>false</c> if via the finalizer.
        /// </param>
        /// <remarks>
        /// When <paramref name="disposing"/> is <c>true</c>, this implementation will automatically release the
        /// resource(s) acquired by the child items in <see cref="ViewModel.Children"/>.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The model handler is detached and the references dropped here; the children are
                // released by base.Dispose, which runs in the finally block even if this part throws.
                if (disposing)
                {
                    ModelViewModel.Instance.CurrentChanged -= this.Model_CurrentChanged;
                    this.IsFitted = null;
                    this.Settings = null;
                    this.ChangeSettings = null;
                    this.Firmware = null;
                    this.DacGain = null;
                    this.ClearAttentionLeds = null;
                    this.Adcs = null;
                    this.Dacs = null;
                    this.AesInputPairs = null;
                    this.AesOutputPairs = null;
                    this.RouteNames = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Applies the settings to the I/O instance resolved for the specified device IO settings and index.
        /// </summary>
        /// <param name="args">
        /// Information for resolution.
        /// </param>
        /// <returns>
        /// <c>true</c> if the I/O took the settings; <c>false</c> otherwise.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// There is a problem resolving an instance for the specified index.
        /// </exception>
        internal override bool ResolvePathAndDeleteImage(DeviceIOSettingsValueEventArgs args)
        {
            var value = args.Settings;
            var index = args.SettingsIndex;
            if (value is AdcSettings)
            {
                var adcs = this.Adcs;
                // A null collection means the settings have not arrived yet, so nothing is updated
                // and false is returned without throwing.
                if (adcs == null)
                {
                    return false;
                }
                // SettingsIndex is a zero-based position inside this unit's collection, not a
                // global channel number.
                if (adcs.Count <= index)
                {
                    throw new ArgumentException("Invalid ADC index", "args");
                }
                return adcs[index].ProcessSettingsFromServer(value as AdcSettings);
            }
            else if (value is DacSettings)
            {
                var dacs = this.Dacs;
                if (dacs == null)
                {
                    return false;
                }
                if (dacs.Count <= index)
                {
                    throw new ArgumentException("Invalid DAC index", "args");
                }
                return dacs[index].ProcessSettingsFromServer(value as DacSettings);
            }
            else if (value is AesInputPairSettings)
            {
                var inputs = this.AesInputPairs;
                if (inputs == null)
                {
                    return false;
                }
                if (inputs.Count <= index)
                {
                    throw new ArgumentException("Invalid AES input pair index", "args");
                }
                return inputs[index].ProcessSettingsFromServer(value as AesInputPairSettings);
            }
            else if (value is AesOutputPairSettings)
            {
                var outputs = this.AesOutputPairs;
                if (outputs == null)
                {
                    return false;
                }
                if (outputs.Count <= index)
                {
                    throw new ArgumentException("Invalid AES output pair index", "args");
                }
                return outputs[index].ProcessSettingsFromServer(value as AesOutputPairSettings);
            }
            // Settings of any other type do not belong to this unit and are reported as not
            // updated.
            return false;
        }

        /// <summary>
        /// Handles requests to change the settings of sub-instances of this internal I/O.
        /// </summary>
        /// <param name="args">
        /// Information with which to change sub-instances.
        /// </param>
        private void RequestChanges(DeviceIOSettingsValueEventArgs args)
        {
            this.ChangeSettings.RequestChange(args);
        }

        #endregion // View model class." member methods.
    }
}
