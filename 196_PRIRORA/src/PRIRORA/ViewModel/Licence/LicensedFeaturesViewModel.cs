/*
 * Reports whether two licensed features are enabled and is shared through a lazily created single
 * instance. Each property queries the system settings' licence viewer on every read. When the
 * viewer reports a change, both property change notifications and LicensedFeaturesChanged are
 * raised inside an UpdateUI call.
 */
using System;
using PRIRORA.RalneRen.Platform.LicenceViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.ViewModel.Licence
{
    public class LicensedFeaturesViewModel : PRIRORA.UIFramework.ViewModel
    {
        #region Singleton

        /// <summary>
        /// A Lazy with a factory is thread-safe by default, so concurrent first reads of Instance
        /// get a single object; the public constructor still allows other instances to be made.
        /// </summary>
        private static readonly Lazy<LicensedFeaturesViewModel> s_lazy = new Lazy<LicensedFeaturesViewModel>(() => new LicensedFeaturesViewModel());
        public static LicensedFeaturesViewModel Instance => s_lazy.Value;

        #endregion Singleton

        public event EventHandler LicensedFeaturesChanged;

        private readonly LicenceViewer m_licencedFeaturesViewer;

        public LicensedFeaturesViewModel()
        {
            // In design mode the viewer stays null and no change handler is attached.
            if (ProcessUtil.IsInDesignMode)
                return;

            m_licencedFeaturesViewer = SystemSettingsViewer.TheSettingsViewer.LicenceViewer;

            m_licencedFeaturesViewer.ValueChanged += OnLicenceViewerValueChanged;
        }

        /// <summary>
        /// Not cached: the answer reflects the viewer's state at the moment of each read.
        /// </summary>
        public bool DynamicAutomationLicenced => m_licencedFeaturesViewer.GetLicensedFeatures()
                                                                          .IsFeatureLicensed(NetworkTypes.LicenceManagerArgs.LicenceFeatures.LicensedFeature.DynamicAutomation);

        public bool BackupModeCapableLicenced => m_licencedFeaturesViewer.GetLicensedFeatures()
                                                                         .IsFeatureLicensed(NetworkTypes.LicenceManagerArgs.LicenceFeatures.LicensedFeature.BackupModeCapable);

        private void NotifyLicensedFeaturesChanged()
        {
            OnPropertyChanged(nameof(DynamicAutomationLicenced));
            OnPropertyChanged(nameof(BackupModeCapableLicenced));
            // Raised after both property notifications, from the same UpdateUI action.
            LicensedFeaturesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnLicenceViewerValueChanged(object sender, EventArgs e)
        {
            UpdateUI(NotifyLicensedFeaturesChanged);
        }
    }
}
