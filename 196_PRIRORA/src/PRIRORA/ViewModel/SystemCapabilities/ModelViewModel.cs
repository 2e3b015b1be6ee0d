/*
 * Exposes the current console model setting through one shared instance. The static field builds
 * that instance on type initialization, and its private constructor subscribes to the capabilities
 * viewer's ValueChanged event. Each change queues a PropertyChanged for Current through UpdateUI
 * and invokes CurrentChanged directly. Current reads the viewer on every access. Dispose detaches
 * the handler.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ViewModel.SystemCapabilities
{
    public sealed class ModelViewModel : UIFramework.ViewModel
    {
        #region Constructors (1) 

        private ModelViewModel()
        {
            var settingViewer = SettingViewer;
            if (settingViewer != null) 
                settingViewer.ValueChanged += OnSettingFeatureChanged;
        }

        #endregion Constructors 

        #region Fields (1) 

        /// <summary>
        /// The only call to the private constructor, so one subscription exists for this instance's
        /// lifetime.
        /// </summary>
        private static readonly ModelViewModel s_instance = new ModelViewModel();

        #endregion Fields 

        #region Properties (3) 

        public static ModelViewModel Instance
        {
            get
            {
                return s_instance;
            }
        }

        private static EnumSettingViewer<Model> SettingViewer
        {
            get
            {
                // In design mode there is no viewer, so the constructor subscribes to nothing.
                if (ProcessUtil.IsInDesignMode)
                    return null;
                return SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel;
            }
        }

        public Model Current
        {
            get
            {
                // Read fresh on each access; no value is stored in this class.
                var settingViewer = SettingViewer;
                // Reads Unspecified whenever no viewer is available.
                return settingViewer == null
                           ? Model.Unspecified
                           : settingViewer.GetValue();
            }
        }

        #endregion Properties 

        #region Methods (4) 

        public event EventHandler CurrentChanged;

        private void OnSettingFeatureChanged(object sender, EventArgs e)
        {
            // The two notifications differ: PropertyChanged is routed through UpdateUI, whereas
            // CurrentChanged runs immediately on the thread that raised ValueChanged.
            UpdateUI(RaiseCurrentChanged);
            OnCurrentChanged();
        }

        private void OnCurrentChanged()
        {
            // The local copy means a handler removed between the null check and the invocation
            // cannot cause a null reference.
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
                    // Re-fetches the viewer and removes the handler the constructor added; in
                    // design mode both steps were skipped.
                    var settingViewer = SettingViewer;
                    if (settingViewer != null)
                        settingViewer.ValueChanged -= OnSettingFeatureChanged;
                }
            }
            finally
            {
                // Placing base disposal in finally guarantees it runs even if the unsubscribe
                // fails.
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
