/*
 * Exposes the current sample rate setting through one shared instance. The instance is stored in a
 * static field declared at the end of the class, and its private constructor subscribes to the
 * settings viewer's ValueChanged event. Each change hands a Current property notification to
 * UpdateUI and raises CurrentChanged directly. Current re-reads the viewer each time and gives
 * Unknown without one. Dispose unsubscribes.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.ViewModel.SystemCapabilities
{
    public sealed class SampleRateViewModel : UIFramework.ViewModel
    {
        #region Constructors (1) 

        private SampleRateViewModel()
        {
            var settingViewer = SettingViewer;
            if (settingViewer != null)
                settingViewer.ValueChanged += OnSettingFeatureChanged;
        }

        #endregion Constructors 

        #region Properties (3) 

        public static SampleRateViewModel Instance
        {
            get
            {
                return s_instance;
            }
        }

        private static EnumSettingViewer<SampleRate> SettingViewer
        {
            get
            {
                // In design mode no viewer is returned, so there is no subscription and Current
                // falls back to Unknown.
                if (ProcessUtil.IsInDesignMode)
                    return null;

                return SystemSettingsViewer.TheSettingsViewer.CurrentSampleRate;
            }
        }

        public SampleRate Current
        {
            get
            {
                var settingViewer = SettingViewer;
                // Without a viewer, Unknown is returned; otherwise the live setting is read on
                // every call.
                return settingViewer == null
                           ? SampleRate.Unknown
                           : settingViewer.GetValue();
            }
        }

        #endregion Properties 
        #region Methods (4) 

        private void OnSettingFeatureChanged(object sender, EventArgs e)
        {
            // UpdateUI receives the PropertyChanged step, while CurrentChanged is invoked straight
            // from the viewer's event.
            UpdateUI(RaiseCurrentChanged);
            OnCurrentChanged();
        }

        private void OnCurrentChanged()
        {
            // Reading the delegate into a local first avoids a null call if the last handler
            // unsubscribes in between.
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
                    // Looks up the viewer again and detaches the handler attached in the
                    // constructor.
                    var settingViewer = SettingViewer;
                    if (settingViewer != null)
                        settingViewer.ValueChanged -= OnSettingFeatureChanged;
                }
            }
            finally
            {
                // In finally, so base disposal happens even if the detach throws.
                base.Dispose(disposing);
            }
        }

        private void RaiseCurrentChanged()
        {
            OnPropertyChanged("Current");
        }

        #endregion Methods 
        public event EventHandler CurrentChanged;
        #region Fields (1) 

        /// <summary>
        /// The only caller of the private constructor; the field's position at the end of the class
        /// has no effect, because it is the only static field initializer.
        /// </summary>
        private readonly static SampleRateViewModel s_instance = new SampleRateViewModel();

        #endregion Fields 
    }
}
