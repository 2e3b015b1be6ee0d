/*
 * Code-behind for the stage box setup view. It keeps two read-only dependency properties up to
 * date: the console sample rate and whether the device's control connection is licensed. Loaded
 * captures the UI synchronization context, creates a sample-rate watcher when the system has a
 * sample rate option, and subscribes to licence changes. Unloaded undoes those steps, so each
 * load/unload pair stays balanced. Context-menu ownership actions, operating-level buttons and
 * sample-rate buttons forward requests to whichever interfaces the DataContext implements.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using LicenceManagerArgs = PRIRORA.NetworkTypes.LicenceManagerArgs;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;
using System.Threading;
using Options;
using SetupMenu.Controls.Broadcast;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    public partial class StageBoxSetupView
    {
        /// <summary>
        /// Created during Loaded only when the system sample rate option is set. Unloaded destroys
        /// it and sets it to null, so the next load builds a fresh one.
        /// </summary>
        private AutoEventAssignerControl _sampleRateWatcher;
        /// <summary>
        /// Captured in Loaded. Watcher notifications are posted through it so that
        /// ConsoleSampleRate is set on the thread that ran Loaded.
        /// </summary>
        private SynchronizationContext _synchronizationContext;

        public StageBoxSetupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read-only to outside code; only this class can set it, through the key, when the watcher
        /// reports a new rate.
        /// </summary>
        public static readonly DependencyPropertyKey ConsoleSampleRatePropertyKey = DependencyProperty.RegisterReadOnly("ConsoleSampleRate", typeof(SampleRate), typeof(StageBoxSetupView), new PropertyMetadata(default(SampleRate)));
        public SampleRate ConsoleSampleRate
        {
            get
            {
                return (SampleRate)GetValue(ConsoleSampleRatePropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(ConsoleSampleRatePropertyKey, value);
            }
        }

        /// <summary>
        /// Read-only flag recomputed by UpdateIsControlLicensed on load, on DataContext change and
        /// on licence changes.
        /// </summary>
        public static readonly DependencyPropertyKey IsControlLicencedPropertyKey = DependencyProperty.RegisterReadOnly("IsControlLicensed", typeof(bool), typeof(StageBoxSetupView), new PropertyMetadata(false));
        public bool IsControlLicensed
        {
            get
            {
                return (bool)GetValue(IsControlLicencedPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsControlLicencedPropertyKey, value);
            }
        }

        /// <summary>
        /// Uses e.OriginalSource rather than sender, places the menu to the left of the button and
        /// toggles it, so a second click closes an open menu.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button button && button.ContextMenu != null)
            {
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = !button.ContextMenu.IsOpen;
            }
        }

        private void PerformOwnershipChannelsOperation(object parameter)
        {
            // have to get the parameter and datacontext here because as soon as you run the command you risk
            //  removing this control from view and then the datacontext goes and size/columns break.
            var itemParameter = parameter as MenuItem;
            var dataContext = (DataContext as IOwnable)?.Ownership as IHasOwnershipChannels;
            if (itemParameter == null || dataContext == null) return;

            // The menu item's CommandParameter selects the action, and each action presses the
            // matching ownership command. Any other enum value throws instead of being ignored.
            switch ((StageBoxSetupOwnershipAction)itemParameter.CommandParameter)
            {
                case StageBoxSetupOwnershipAction.OwnAll:
                    dataContext.OwnAllUnownedChannels.SendPress();
                    break;
                case StageBoxSetupOwnershipAction.TakeAll:
                    dataContext.OwnOrTakeAllChannels.SendPress();
                    break;
                case StageBoxSetupOwnershipAction.ReleaseAll:
                    dataContext.ReleaseAllOwnedChannels.SendPress();
                    break;
                default:
                    throw new ArgumentException("Unhandled OwnershipChannelsOperation enum entry.");
            }
        }

        private void OwnershipChannelsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            PerformOwnershipChannelsOperation(sender);
        }

        /// <summary>
        /// Touch path: it does nothing unless touch handling is enabled. It runs the same operation
        /// as a click, then closes the ContextMenu that is the item's logical Parent.
        /// </summary>
        private void OwnershipChannelsMenuItem_TouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            PerformOwnershipChannelsOperation(sender);

            var contextMenu = (sender as MenuItem)?.Parent as ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
        }

        private void OperatingLevelButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as PriroraButton;
            // The button's DataContext is expected to hold the operating level as an int.
            SetOperatingLevel((int)btn.DataContext);
        }

        /// <summary>
        /// Requests the new level through the DataContext's OperatingLevel value. It is a no-op
        /// when the DataContext does not implement IHasOperatingLevel.
        /// </summary>
        private void SetOperatingLevel(int parameter)
        {
            var dataContext = DataContext as IHasOperatingLevel;
            if (dataContext == null) return;

            dataContext.OperatingLevel.Value.RequestSetValue(parameter);
        }

        /// <summary>
        /// Bundles the target view and the event args so the posted callback carries both. The
        /// callback's parameter is unused.
        /// </summary>
        private sealed class ConsoleSampleRateUpdate
        {
            public StageBoxSetupView Instance;
            public EnumValueEventArgs<SampleRate> Args;

            internal void ApplyConsoleSampleRate(object parameter)
            {
                Instance.ConsoleSampleRate = Args.EnumValue;
            }
        }

        /// <summary>
        /// Watcher callback. Args that are not EnumValueEventArgs&lt;SampleRate&gt; are dropped.
        /// Otherwise the update is posted asynchronously to the captured context rather than
        /// applied on the calling thread.
        /// </summary>
        private void ConsoleSampleRateControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            var arguments = new ConsoleSampleRateUpdate
            {
                Instance = this,
                Args = e as EnumValueEventArgs<SampleRate>
            };

            if (arguments.Args == null)
                return; //unable to cope with type
            _synchronizationContext.Post(arguments.ApplyConsoleSampleRate, null);
        }

        private void StageBoxSetupView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // In the designer nothing is subscribed or created, and the matching check in Unloaded
            // skips teardown.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            _synchronizationContext = SynchronizationContext.Current; //This is approximately guaranteed to be the main thread.

            if (global::Options.Options.HasSystemSampleRate)
            {
                // A watcher kept from an earlier load is reused rather than replaced.
                if (_sampleRateWatcher == null)
                    _sampleRateWatcher = new AutoEventAssignerControl("StageBoxClockView_ConsoleSampleRateControl", AssignerRegularity.Temp, 0, 0);

                if (_sampleRateWatcher != null)
                {
                    //We need to track changes in the console sample rate, so using AutoEventAssignerControl to do it.
                    _sampleRateWatcher.DisplayChanged += ConsoleSampleRateControl_DisplayChanged;
                    // Binds the watcher to the assigner entry named "SampleRate", so its
                    // DisplayChanged fires when that value changes.
                    AssignerLib.Assigner.TheAssigner.AssignByName(_sampleRateWatcher, "SampleRate", AssignerRegularity.Static, 0, 0, AssignerFunctionLocation.Internal);
                }
            }

            var licenceViewer = SystemSettingsViewer.TheSettingsViewer.LicenceViewer;
            if (licenceViewer != null)
            {
                licenceViewer.ValueChanged += LicenceViewer_ValueChanged;
            }

            // Sets the initial licence state, because no licence change event may arrive while the
            // view is shown.
            UpdateIsControlLicensed();
        }

        /// <summary>
        /// Licensed unless the DataContext needs a specific feature. For example, a DataContext
        /// without IHasSerialConnection, or one whose required feature is the default value, gives
        /// true. A non-default requirement gives true only if a licence viewer exists and reports
        /// that feature as licensed.
        /// </summary>
        private void UpdateIsControlLicensed()
        {
            if (DataContext is IHasSerialConnection iHasSerial && iHasSerial.RequiredLicenceForConnection != default(LicenceManagerArgs.LicenceFeatures.LicensedFeature))
            {
                var licenceViewer = SystemSettingsViewer.TheSettingsViewer.LicenceViewer;
                IsControlLicensed = licenceViewer != null && licenceViewer.GetLicensedFeatures().IsFeatureLicensed(iHasSerial.RequiredLicenceForConnection);
            }
            else
                IsControlLicensed = true;
        }

        private void LicenceViewer_ValueChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the update synchronously on the view's UI thread, where the
            // dependency property must be set.
            Dispatcher?.Invoke(UpdateIsControlLicensed);
        }

        /// <summary>
        /// Reverses Loaded: the licence subscription is removed, then the watcher is detached,
        /// prepared for destruction and cleared.
        /// </summary>
        private void StageBoxSetupView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            var licenceViewer = SystemSettingsViewer.TheSettingsViewer.LicenceViewer;
            if (licenceViewer != null)
            {
                licenceViewer.ValueChanged -= LicenceViewer_ValueChanged;
            }

            if (_sampleRateWatcher != null)
            {
                _sampleRateWatcher.DisplayChanged -= ConsoleSampleRateControl_DisplayChanged;
                _sampleRateWatcher.PrepareForDestroy();
                _sampleRateWatcher = null;
            }
        }

        /// <summary>
        /// The required licence comes from the DataContext, so a new DataContext needs the flag
        /// recomputed.
        /// </summary>
        private void StageBoxSetupView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateIsControlLicensed();
        }

        /// <summary>
        /// Sample rate requests are sent only for DanteDeviceViewModel data contexts; any other
        /// DataContext is ignored.
        /// </summary>
        private void RequestSampleRate(SampleRate sampleRate)
        {
            if (DataContext is DanteDeviceViewModel viewModel)
            {
                viewModel.SampleRate.RequestSetInServer(sampleRate);
            }
        }

        /// <summary>
        /// Each sample-rate button carries its SampleRate in its DataContext. Buttons whose
        /// DataContext is anything else do nothing.
        /// </summary>
        private void SampleRateButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as PriroraButton;
            if (btn != null)
            {
                var dataContext = btn.DataContext;
                if (dataContext is SampleRate rate)
                {
                    RequestSampleRate(rate);
                }
            }
        }
    }
}
