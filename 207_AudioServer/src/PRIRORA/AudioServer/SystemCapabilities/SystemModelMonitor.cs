using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// Keeps the server's configuration in step with the system model. A program exports its monitor as a
    /// server bootstrap component; once composed, the monitor updates the configuration for the current
    /// model and again each time <see cref="SystemModel"/> changes.
    /// </summary>
    public abstract class SystemModelMonitor : IPartImportsSatisfiedNotification
    {
        [Import]
        private GlobalController.Importer m_globalControllers;

        /// <summary>Applies the configuration that <see cref="SystemModel.CurrentModel"/> calls for.</summary>
        protected abstract void UpdateConfigurationAccordingToModel();

        /// <summary>The server's global I/O controller of the given type (one of the composed global controllers).</summary>
        protected T GetGlobalIOController<T>() where T : GlobalController
        {
            return m_globalControllers.Components.OfType<T>().Single();
        }

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            Singleton<SystemModel>.Instance.ModelChanged += OnModelChanged;
            UpdateConfigurationAccordingToModel();
        }

        private void OnModelChanged(object sender, EventArgs e)
        {
            UpdateConfigurationAccordingToModel();
        }
    }
}
