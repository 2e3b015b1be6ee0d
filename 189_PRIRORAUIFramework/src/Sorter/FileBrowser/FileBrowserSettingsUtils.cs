using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// Handles sorting settings within the file browser
    /// Because we need a way to add sorting to department that are "featureless" and can not implement <seealso cref="BaseSorter{TEnum}"/>
    /// </summary>
    public sealed class FileBrowserSettingsUtils : BaseSorterUtils
    {
        /// <summary>
        /// Gives us access to read and write from the FileBrowserUserSettings.cfg file
        /// </summary>
        private readonly FileBrowserUserSettingsFileManager _fileManager
            = FileBrowserUserSettingsFileManager.Instance;

        /// <summary>
        /// This is a FileBrowserUserSettings focused on file browser sorting
        /// It is FileBrowser focused because we could add multiple "feautureless" sorters that don't implement <see cref="BaseSorter{TEnum}"/>,
        /// in addition to the regular ones, the file browser is considered one such "featureless" user interface element.
        /// </summary>
        private readonly FileBrowserUserSettings _fileBrosweSpecificSetting;

        /// <summary>
        /// Private; the only instance is created by the static field, so the settings file is read
        /// once per process.
        /// </summary>
        private FileBrowserSettingsUtils()
        {
            try
            {
                _fileBrosweSpecificSetting = _fileManager.ReadFromConfigFile();
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                                   "FileBrowserSettingsUtils: Failed to read from config file with {0}", ex);
            }

            // A missing or unreadable file, or one without sorter settings, leaves empty maps
            // rather than null.
            if (_fileBrosweSpecificSetting == null)
            {
                _fileBrosweSpecificSetting = new FileBrowserUserSettings { BaseSorterUserSettings = new() };
            }
            else
            {
                _fileBrosweSpecificSetting.BaseSorterUserSettings ??= new();
            }

            // Shares the same object, so SetSortingUserProperty changes what
            // WriteSortingUserSettingsToConfigurationFile saves.
            BaseSorterUserSettings = _fileBrosweSpecificSetting.BaseSorterUserSettings;
        }

        /// <summary>
        /// Handle in the static constructor of the singleton
        /// </summary>
        private static readonly SeverityTraceSource s_trace
            = new(nameof(FileBrowserSettingsUtils));

        /// <summary>
        /// Declared after s_trace, so the trace source is initialized before the constructor can
        /// log through it.
        /// </summary>
        private static readonly FileBrowserSettingsUtils s_defaultInstance
            = new();

        /// <summary>
        /// The static default instance of the file browser with the most up to date version our settings
        /// </summary>
        public static FileBrowserSettingsUtils Instance => s_defaultInstance;

        /// <summary>
        /// Attempts to write the user settings object (settings RunItem,IntersectionModel and such for sorting the
        /// Filebrowser) that is maintained in this singleton class to
        /// </summary>
        /// <param name="newUserSettings">if writing none default settings to the file. Otherwise undefined.</param>
        /// <returns>result of the write operation</returns>
        public bool WriteSortingUserSettingsToConfigurationFile(FileBrowserUserSettings newUserSettings = null)
        {
            // Without an argument the in-memory singleton settings are written.
            var userSettingsToWrite = newUserSettings ?? _fileBrosweSpecificSetting;
            return _fileManager.WriteToConfigFile(userSettingsToWrite);
        }
    }
}
