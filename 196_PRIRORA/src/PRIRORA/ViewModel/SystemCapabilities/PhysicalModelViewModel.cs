/*
 * Exposes the physical model setting through one shared instance. The instance is created by the
 * static field, and its private constructor subscribes to the setting viewer's ValueChanged event.
 * Each change passes a Current property notification to UpdateUI and fires CurrentChanged
 * directly. Current reads the viewer on every access and falls back to Simulation without one.
 * Dispose unsubscribes.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ViewModel.SystemCapabilities
{
    public sealed class PhysicalModelViewModel : UIFramework.ViewModel
    {
        #region Constructors (1) 

        private PhysicalModelViewModel()
        {
            var settingViewer = SettingViewer;
            if (settingViewer != null) 
                settingViewer.ValueChanged += OnSettingFeatureChanged;
        }

        #endregion Constructors 

        #region Fields (1) 

        /// <summary>
        /// The private constructor is called only here, so there is a single instance and a single
        /// subscription.
        /// </summary>
        private static readonly PhysicalModelViewModel s_instance = new PhysicalModelViewModel();

        #endregion Fields 

        #region Properties (3) 

        public static PhysicalModelViewModel Instance
        {
            get
            {
                return s_instance;
            }
        }

        private static EnumSettingViewer<PhysicalModel> SettingViewer
        {
            get
            {
                // Design mode yields no viewer, which leaves the instance unsubscribed and Current
                // at its fallback.
                if (ProcessUtil.IsInDesignMode)
                    return null;
                return PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer;
            }
        }

        public PhysicalModel Current
        {
            get
            {
                var settingViewer = SettingViewer;
                // Without a viewer, Simulation is reported rather than any live value.
                return settingViewer == null
                           ? PhysicalModel.Simulation
                           : settingViewer.GetValue();
            }
        }

        #endregion Properties 

        #region Methods (4) 

        public event EventHandler CurrentChanged;

        private void OnSettingFeatureChanged(object sender, EventArgs e)
        {
            // PropertyChanged for Current is handed to UpdateUI, but CurrentChanged is raised
            // directly from within the viewer's event.
            UpdateUI(RaiseCurrentChanged);
            OnCurrentChanged();
        }

        private void OnCurrentChanged()
        {
            // The handler is read into a local once, so a concurrent removal cannot null it
            // between the test and the call.
            var handler = CurrentChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Gets the viewer again and removes the same method reference that the
                    // constructor added.
                    var settingViewer = SettingViewer;
                    if (settingViewer != null)
                        settingViewer.ValueChanged -= OnSettingFeatureChanged;
                }
            }
            finally
            {
                // Runs in finally so the base class is disposed even when the unsubscribe throws.
                base.Dispose(disposing);
            }
        }

        private void RaiseCurrentChanged()
        {
            OnPropertyChanged("Current");
        }

        #endregion Methods 
    }
}
