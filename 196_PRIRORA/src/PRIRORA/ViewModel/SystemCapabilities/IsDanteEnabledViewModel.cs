/*
 * Exposes a boolean system setting through one shared instance. The static field creates that
 * instance when the type is initialized, and the private constructor subscribes to the setting
 * viewer's ValueChanged event. On a change, the class passes a PropertyChanged for Current to
 * UpdateUI, and it raises CurrentChanged directly. Current re-reads the viewer on every call and
 * gives false when no viewer exists. Dispose removes the subscription.
 */
using System;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ViewModel.SystemCapabilities
{
    public sealed class IsDanteEnabledViewModel : UIFramework.ViewModel
    {
        #region Constructors (1) 

        private IsDanteEnabledViewModel()
        {
            var settingViewer = IsDanteEnabledSettingViewer;

            if (settingViewer != null)
                settingViewer.ValueChanged += OnSettingFeatureChanged;
        }
        #endregion Constructors 

        #region Fields (1) 

        /// <summary>
        /// The private constructor runs only here, once, so the subscription lasts as long as this
        /// instance.
        /// </summary>
        private static readonly IsDanteEnabledViewModel s_instance = new IsDanteEnabledViewModel();

        #endregion Fields 

        #region Properties (3) 

        public static IsDanteEnabledViewModel Instance
        {
            get
            {
                return s_instance;
            }
        }

        private static BoolSettingViewer IsDanteEnabledSettingViewer
        {
            get
            {
                // In design mode there is no viewer, so no subscription is made and Current reads
                // false.
                if (ProcessUtil.IsInDesignMode)
                    return null;

                return SystemSettingsViewer.TheSettingsViewer.IsDanteEnabled;
            }
        }

        public bool Current
        {
            get
            {
                var settingViewer = IsDanteEnabledSettingViewer;
                // Nothing is cached; every read goes to the viewer.
                return settingViewer != null && settingViewer.GetBoolValue();
            }
        }
        #endregion Properties 
        #region Methods (4) 

        public event EventHandler CurrentChanged;

        private void OnSettingFeatureChanged(object sender, EventArgs e)
        {
            // PropertyChanged goes through UpdateUI, while CurrentChanged is invoked directly
            // inside the viewer's event handler.
            UpdateUI(RaiseCurrentChanged);
            OnCurrentChanged();
        }

        private void OnCurrentChanged()
        {
            // Copying to a local keeps a concurrent unsubscribe between the null check and the
            // call from leaving a null delegate.
            var handler = CurrentChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Fetches the viewer again through the property and removes the same method
                    // that the constructor added.
                    var settingViewer = IsDanteEnabledSettingViewer;
                    if (settingViewer != null)
                        settingViewer.ValueChanged -= OnSettingFeatureChanged;
                }
            }
            finally
            {
                // In finally, so base disposal still runs if removing the handler throws.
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
