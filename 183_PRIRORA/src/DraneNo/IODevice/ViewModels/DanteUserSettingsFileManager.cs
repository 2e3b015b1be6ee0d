/*
 * Singleton file manager for DanteUserSettings; the private constructor makes Instance the only
 * instance, created at type initialization.
 */
using PRIRORA.UIFramework.Sorter;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public sealed class DanteUserSettingsFileManager : UserSettingsFileManager<DanteUserSettings>
    {
        #region Singleton

        private static readonly DanteUserSettingsFileManager _instance = new DanteUserSettingsFileManager();
        public static DanteUserSettingsFileManager Instance { get { return _instance; } }

        private DanteUserSettingsFileManager()
        {
        }

        #endregion Singleton
    }
}
