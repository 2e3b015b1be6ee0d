/*
 * Keeps the single in-memory DanteUserSettings. The private constructor reads it from the config
 * file through the file manager, falls back to defaults when reading fails or returns nothing,
 * fills any null collections, and then shares its sorter settings with the base class. Properties
 * read from that object, and the Set and Remove methods change it in memory only. Nothing reaches
 * disk until WriteDanteDeviceUserSettingsToConfigurationFile is called.
 */
using System.Collections.Generic;
using System.Windows;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Sorter;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public sealed class DanteUserSettingsUtils : BaseSorterUtils
    {
        #region Singleton

        /// <summary>
        /// Must stay before _instance, because static initializers run in text order; otherwise the
        /// trace source would still be null when the constructor's catch block uses it.
        /// </summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("DanteUserSettingsUtils");
        private static readonly DanteUserSettingsUtils _instance = new DanteUserSettingsUtils();
        public static DanteUserSettingsUtils Instance { get { return _instance; } }

        #endregion Singleton

        #region Members

        #region Constants

        /// <summary>
        /// A fresh settings object starts at these values: 1305 wide by 768 high, at left and top
        /// 100, in Normal state.
        /// </summary>
        public const double MainWindowMinHeight = 768;
        public const double MainWindowMinWidth = 1305;
        public const double MainWindowDefaultLeft = 100;
        public const double MainWindowDefaultTop = MainWindowDefaultLeft;
        public const WindowState MainWindowDefaultState = WindowState.Normal;
        #endregion Constants

        #region Fields

        private readonly DanteUserSettings _danteUserSettings;
        private readonly DanteUserSettingsFileManager userSettingsFileManager = DanteUserSettingsFileManager.Instance;

        #endregion Fields

        #region Constructors

        private DanteUserSettingsUtils()
        {
            try
            {
                // Any exception from reading is traced as a warning and swallowed, which leaves
                // the field null for the fallback below.
                _danteUserSettings = userSettingsFileManager.ReadFromConfigFile();
            }
            catch (System.Exception e)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "DanteUserSettingsUtils: Failed to read from config file with {0}", e);
            }
            // The readonly field can be assigned again here because this is still the constructor.
            if (_danteUserSettings == null)
            {
                _danteUserSettings = new DanteUserSettings(){BaseSorterUserSettings = new BaseSorterUserSettings(), 
                    HideDeviceTypeCfg = new Dictionary<DeviceType, bool>(), 
                    HideDeviceInViewCfg = new Dictionary<string, bool>(),
                    MainWindowState =  MainWindowDefaultState, 
                    MainWindowSize = new Size(MainWindowMinWidth, MainWindowMinHeight),
                    MainWindowLeft = MainWindowDefaultLeft,
                    MainWindowTop =  MainWindowDefaultTop};
            }
            else
            {
                // Settings read from file may lack members, so each null collection is replaced
                // with an empty one to keep later lookups from failing.
                if (_danteUserSettings.HideDeviceInViewCfg == null)
                {
                    _danteUserSettings.HideDeviceInViewCfg = new Dictionary<string, bool>();
                }
                if (_danteUserSettings.HideDeviceTypeCfg == null)
                {
                    _danteUserSettings.HideDeviceTypeCfg = new Dictionary<DeviceType, bool>();
                }
                if (_danteUserSettings.BaseSorterUserSettings == null)
                {
                    _danteUserSettings.BaseSorterUserSettings = new BaseSorterUserSettings();
                }
            }
            // Shares the same sorter settings object with the base class, so sorter changes land
            // in the object that gets written.
            BaseSorterUserSettings = _danteUserSettings.BaseSorterUserSettings;
        }

        #endregion Constructors

        #region Properties
        public Dictionary<DeviceType, bool> HideDeviceTypeCfg { get { return _danteUserSettings.HideDeviceTypeCfg; } }
        public Dictionary<string, bool> HideDeviceInViewCfg { get { return _danteUserSettings.HideDeviceInViewCfg; } }
        public WindowState MainWindowState { get { return _danteUserSettings.MainWindowState; } }
        public Size MainWindowSize { get { return _danteUserSettings.MainWindowSize; } }
        public double MainWindowTop { get { return _danteUserSettings.MainWindowTop; } }
        public double MainWindowLeft { get { return _danteUserSettings.MainWindowLeft; } }

        #endregion Properties

        #region methods

        /// <summary>
        /// Writes newUserSettings when one is given, otherwise the current in-memory settings, and
        /// returns the file manager's result.
        /// </summary>
        public bool WriteDanteDeviceUserSettingsToConfigurationFile(string filePath = null, DanteUserSettings newUserSettings = null)
        {
            var userSettings = newUserSettings ?? _danteUserSettings;
            return userSettingsFileManager.WriteToConfigFile(userSettings);
        }
        public void SetHideInViewUserProperty(string deviceId, bool isDeviceHidden)
        {
            // Adds the flag for a new device id or overwrites an existing one; a null id makes the
            // dictionary throw.
            if (!_danteUserSettings.HideDeviceInViewCfg.ContainsKey(deviceId))
            {
                _danteUserSettings.HideDeviceInViewCfg.Add(deviceId, isDeviceHidden);
            }
            else
            {
                _danteUserSettings.HideDeviceInViewCfg[deviceId] = isDeviceHidden;
            }
        }
        public void RemoveHideInViewUserProperty(string deviceId)
        {
            // Removing an unknown id does nothing.
            _danteUserSettings.HideDeviceInViewCfg.Remove(deviceId);
        }
        public void SetHideDeviceTypeUserProperty(DeviceType deviceType, bool property)
        {
            // Same add-or-overwrite as for device ids, keyed by device type.
            if (!_danteUserSettings.HideDeviceTypeCfg.ContainsKey(deviceType))
            {
                _danteUserSettings.HideDeviceTypeCfg.Add(deviceType, property);
            }
            else
            {
                _danteUserSettings.HideDeviceTypeCfg[deviceType] = property;
            }
        }
        public void SetMainWindowSizeProperty(Size windowSize)
        {
            // These setters change memory only; call the write method to persist them.
            _danteUserSettings.MainWindowSize = windowSize;
        }
        public void SetMainWindowLocationProperties(double mainWindowTop,double mainWindowLeft)
        {
            _danteUserSettings.MainWindowTop = mainWindowTop;
            _danteUserSettings.MainWindowLeft = mainWindowLeft;
        }
        public void SetMainWindowStateProperty(WindowState windowstate)
        {
            _danteUserSettings.MainWindowState = windowstate;
        }
        #endregion methods

        #endregion Members
    }
}
