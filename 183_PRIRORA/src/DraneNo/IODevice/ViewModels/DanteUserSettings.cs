/*
 * Serializable container for user settings: sorter settings, hide flags per device type and per
 * device id, and the main window's state, size and position.
 */
using System.Collections.Generic;
using System.Windows;
using PRIRORA.UIFramework.Sorter;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public sealed class DanteUserSettings : FileSerializableObject<DanteUserSettings>
    {
        #region Members

        #region Properties

        public BaseSorterUserSettings BaseSorterUserSettings { get; set; }
        /// <summary>
        /// These dictionaries may be null after reading; DanteUserSettingsUtils replaces missing
        /// ones with empty dictionaries.
        /// </summary>
        public Dictionary<DeviceType, bool> HideDeviceTypeCfg { get; set; }
        public Dictionary<string, bool> HideDeviceInViewCfg { get; set; }
        public WindowState MainWindowState { get; set; }
        public Size MainWindowSize { get; set; }
        public double MainWindowTop { get; set; }
        public double MainWindowLeft { get; set; }

        #endregion Properties

        #endregion Members
    }
}
