/*
 * Orders file-system nodes for a file browser by modification time or by display name, using a
 * natural comparer, with folders listed before files. The sort parameter and order start as
 * Alphanumeric ascending. When persistence is on, they are overridden from the settings store, and
 * each ApplySorting call writes them back. Choosing the active parameter again flips the order,
 * while choosing another one resets it to ascending. Every change ends with
 * CallFilterParametersChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// Class used to sort file system nodes
    /// </summary>
    public class FileSorter : BaseSorter<FileBrowserSortParameters>, IFileSystemTreeNodeSorter, IGenericSorter<FileBrowserSortParameters>
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource(nameof(FileSorter));
        private static readonly FileBrowserSettingsUtils SettingsUtils = FileBrowserSettingsUtils.Instance;

        #region IsPersisted field
        private readonly bool _isPersisted;
        private readonly string _configurationKey;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isSortingPersisted">If true sorting settings are stored in the Setting File</param>
        /// <param name="persistedCfgKey">Key used to identify saved entries only, if isSortingPersisted is true</param>
        public FileSorter(bool isSortingPersisted = false, string persistedCfgKey = "")
        {
            // Only these two parameters are offered; None is handled in GetSortedNodes but is
            // never offered here.
            AllowedSortParameters = new[]
            {
                FileBrowserSortParameters.ModifiedDateTime, FileBrowserSortParameters.Alphanumeric
            };

            _isPersisted = isSortingPersisted;
            // A null or empty key falls back to "DefaultKey", so all persisted sorters without a
            // key share one stored entry.
            _configurationKey = !string.IsNullOrEmpty(persistedCfgKey) ? persistedCfgKey : "DefaultKey";

            // Must run after _isPersisted and _configurationKey are set, because it reads both to
            // load stored values.
            CheckSortParameter();
            // Display names are kept in the same order as AllowedSortParameters.
            ValidValueNames =
                new List<string>(AllowedSortParameters.Select(captionSet => captionSet.ToDescription()));
            CallFilterParametersChanged();
        }
        #endregion

        #region Implementation of ISorter<K>
        /// <summary>
        /// Returns the sorting parameter for an item with the given
        /// comparison value
        /// </summary>
        public FileBrowserSortParameters SortParam
        {
            get { return CurrentSortParam; }
            protected set
            {
                // The notification is raised only on a real change.
                if (CurrentSortParam != value)
                {
                    CurrentSortParam = value;
                    OnPropertyChanged(nameof(SortParam));
                }
            }
        }

        public string ValueName => CurrentSortParam.ToDescription();
        #endregion


        #region Implementation of IGenericSorter<FileBrowserSortParameters>

        public IEnumerable<FileSystemNodeViewModel> GetSortedNodes(IEnumerable<FileSystemNodeViewModel> nodes)
        {
            // Null or empty input is returned as it is, not as a new list.
            if (nodes == null || !nodes.Any())
                return nodes;

            // In the two sorting cases, nodes whose IsDir and IsFile are both true or both false
            // match neither query and are left out of the result.
            var folders = nodes.Where(captionSet => captionSet.IsDir && !captionSet.IsFile);
            var files = nodes.Where(captionSet => !captionSet.IsDir && captionSet.IsFile);

            switch (SortParam)
            {
                case FileBrowserSortParameters.ModifiedDateTime:
                    // Modification times are compared as strings through
                    // SortableModificationTimeStr with the natural comparer.
                    var combinedFilesWithDate = folders.OrderBy(captionSet => captionSet.SortableModificationTimeStr, NaturalSortComparer).ToList();
                    var combinedList2 = files.OrderBy(captionSet => captionSet.SortableModificationTimeStr, NaturalSortComparer).ToList();
                    // Folders come first, then files, and each group is ordered on its own.
                    combinedFilesWithDate.AddRange(combinedList2);
                    return combinedFilesWithDate;
                case FileBrowserSortParameters.Alphanumeric:
                    var combinedFilesAlpha = folders.OrderBy(captionSet => captionSet.DisplayName, NaturalSortComparer).ToList();
                    var combinedFilesAlpha2 = files.OrderBy(captionSet => captionSet.DisplayName, NaturalSortComparer).ToList();
                    combinedFilesAlpha.AddRange(combinedFilesAlpha2);
                    return combinedFilesAlpha;
                case FileBrowserSortParameters.None:
                default:
                    return nodes;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Sort the collection using the specified parameters
        /// </summary>
        public void ApplySorting(FileBrowserSortParameters param)
        {
            // Trace: from Alphanumeric ascending, ApplySorting(Alphanumeric) inverts the order;
            // ApplySorting(ModifiedDateTime) then switches the parameter and resets to Ascending.
            if (param == CurrentSortParam)
            {
                InvertSortOrder();
            }
            else
            {
                SortParam = param;
                SortOrder = SortOrder.Ascending;
            }
            // Raised in both branches, since either one can change the direction.
            OnPropertyChanged(nameof(IsReverseSort));
            CallFilterParametersChanged();
            if (_isPersisted)
            {
                StoreSettings();
            }
        }
        #endregion

        #region Private methods
        private void CheckSortParameter()
        {
            // Defaults are set first, so a missing stored entry leaves Alphanumeric ascending.
            SortParam = FileBrowserSortParameters.Alphanumeric;
            SortOrder = SortOrder.Ascending;
            if (_isPersisted)
            {
                // Stored ints are cast back to the enums, and either value may be found without
                // the other.
                if (SettingsUtils.SortParametersCfg.TryGetValue(_configurationKey, out var param))
                {
                    // Set sort parameter directly as we don't want to invert sort order
                    SortParam = (FileBrowserSortParameters) param;
                }
                if (SettingsUtils.SortOrdersCfg.TryGetValue(_configurationKey, out var sortOrder))
                {
                    SortOrder = (SortOrder) sortOrder; // Ditto
                }
            }
        }

        private void StoreSettings()
        {
            try
            {
                // The debug name is cleared in finally, whether storing succeeds or throws.
                ThreadManager.AddAndSetDebugName("FileSorter.StoreSortingParameters");
                SettingsUtils.SetSortingUserProperty(SortingUserSettingProperty.SortParameterCfg, _configurationKey, (int)SortParam);
                SettingsUtils.SetSortingUserProperty(SortingUserSettingProperty.SortOrderCfg, _configurationKey, (int) SortOrder);
                SettingsUtils.WriteSortingUserSettingsToConfigurationFile(null);
            }
            catch (Exception e)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sorting parameters {0}", e);
                // Failures are logged and swallowed, unless the process is set to terminate on
                // unhandled exceptions, in which case they are rethrown.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #endregion
    }
}
