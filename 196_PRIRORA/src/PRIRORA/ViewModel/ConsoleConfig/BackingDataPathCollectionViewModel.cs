using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    /// <summary>
    /// Holds one path instance for each regular of the path type, along with the display numbers
    /// the server maps to them.
    /// </summary>
    public class BackingDataPathCollectionViewModel : PathCollectionBaseViewModel, IExportsPathConfigurations
    {
        #region Private Fields

        private PathNumMapViewerControl _pathNumMapViewer;
        private int _formattedPathCount;

        private static readonly SeverityTraceSource _logSource = new SeverityTraceSource("BackingDataPathCollectionViewModel");

        #endregion Private Fields

        /// <summary>
        /// Constructor
        /// </summary>
        public BackingDataPathCollectionViewModel(PathTypeDetailsViewModel pathsType)
        {
            PathsType = pathsType;
            PathsList = new List<PathInstanceViewModel>();
            StatisticsManager = new PathCollectionStatisticsManager();
        }

        #region Misc Methods

        /// <summary>
        /// Populate the Paths List based on the Path Type configuration, and
        /// set the NumMap for the collection.
        /// </summary>
        /// <param name="feedback"></param>
        public void ConfigurePaths(IValueStorageSendStatusFeedback feedback)
        {
            // Create a list of paths according to the NumMaxPaths number.
            ConfigPaths(feedback);

            // Get a mapviewer for this paths type
            _pathNumMapViewer = PathNumMapViewer.TheViewer.GetMapViewerControl(PathsType.Regularity);

            // If there is no mapviewer for this paths type, just log a warning.  (Should not happen)
            if (_pathNumMapViewer == null)
            {
                _logSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "PathNumMapViewer.TheViewer.GetMapViewerControl returned null. {0} path type has no num map.", PathsType.TypeName);
                return;
            }

            // Subscribed before the first read so that no server change made after this point is
            // missed.
            _pathNumMapViewer.ValueChanged += NumMapValueChanged;

            // And get the current NumMap associated with this path type from the server
            NumMapValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set up the list of PathInstanceViewModels
        /// </summary>
        /// <param name="feedback"></param>
        private void ConfigPaths(IValueStorageSendStatusFeedback feedback)
        {
            foreach (int fId in AssignerRegularityHelper.AllRegulars(PathsType.Regularity))
            {
                PathsList.Add(new PathInstanceViewModel(PathsType, fId, feedback));
            }
        }

        int IExportsPathConfigurations.GetFormattedPathCount()
        {
            return _formattedPathCount;
        }

        List<ConfiguredPathData> IExportsPathConfigurations.GetConfiguredPathDataList()
        {
            var pdl = new List<ConfiguredPathData>();

            foreach (var pi in PathsList)
            {
                int fPi = GetNumMapAssociatedWithPathInstance(pi);

                int numComponents = pi.StorageFormat.StoredValue.NumComponents;

                // Only paths that have a display number and at least one component are exported.
                if (fPi != -1 && numComponents > 0)
                {
                    pdl.Add(GetSingleConfiguredPathData(pi, fPi));                    
                }
            }
            // Sorted by display number, not by position in the list.
            return pdl.OrderBy(i => i.DisplayIndex).ToList();
        }

        private ConfiguredPathData GetSingleConfiguredPathData(PathInstanceViewModel pi, int numMapValue)
        {
            var pd = new ConfiguredPathData { DisplayIndex = numMapValue };
            pd.Name = pi.StorageName.StoredValue;
            // Cloned so the exported data does not share the stored format object.
            pd.FormatIdData = (FormatId)pi.StorageFormat.StoredValue.Clone();

            return pd;
        }

        private int GetNumMapAssociatedWithPathInstance(PathInstanceViewModel pi)
        {
            int numMapElement = -1;
            // NumMap is looked up one element past the path's list position: path 0 uses
            // NumMap[1]. A result of -1 means no display number.
            int numMapIndex = PathsList.IndexOf(pi) + 1;

            if (numMapIndex < NumMap.Count)
            {
                numMapElement = NumMap[numMapIndex];
            }
            return numMapElement;
        }


        private void PublishFormattedPathCount()
        {
            // Counts every element that is not -1, including any at index 0.
            int pCount = NumMap.Count(y => y != -1);

            if (pCount != _formattedPathCount)
            {
                _formattedPathCount = pCount;
                OnFormattedPathCountChanged();
            }
        }

        #endregion Misc Methods

        #region Event Handlers

        /// <summary>
        /// Handler for NumMapping changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumMapValueChanged(object sender, EventArgs e)
        {
            // Update the NumMap on the UI thread
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(UpdateNumMap));
        }

        /// <summary>
        /// Update the NumMap with the new numbers received from the server.
        /// </summary>
        /// <remarks>
        /// Any "missing" elements in the new numbers get filled in with -1's
        /// to indicate a non existent path.
        /// </remarks>
        private void UpdateNumMap()
        {
            // Set the NumMap to the currently selected numbers in the _pathNumMapViewer
            var pnList = _pathNumMapViewer.DisplayNumbers.ToList();

            // Fill out the NumMap to match the number of paths

            if (PathsList.Count > 0 && pnList.Count - 1 < PathsList.Count)
            {
                for (int i = pnList.Count; i <= PathsList.Count; i++)
                {
                    pnList.Add(-1);
                }
            }

            // Now publish the NumMap.

            NumMap = pnList;

            // Publish the FormattedPathCount

            PublishFormattedPathCount();
        }

        #endregion Event Handlers

        #region Public Events

        /// <remarks>
        /// This will be the raw number of Active Paths with non-negative DisplayIndex entries.
        /// </remarks>
        public event EventHandler FormattedPathCountChanged;

        #endregion Public Events

        #region Event Invokators

        /// <summary>
        /// Fires the FormattedPathCountChanged event
        /// </summary>
        protected virtual void OnFormattedPathCountChanged()
        {
            FormattedPathCountChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Event Invokators

        // sends a display num map update for this path type
        public void RequestUpdateNumMap(PathDisplayNumMapValueEventArgs args)
        {
            // Only valid after ConfigurePaths has found a map viewer.
            _pathNumMapViewer.Send(args);
        }
    }
}
