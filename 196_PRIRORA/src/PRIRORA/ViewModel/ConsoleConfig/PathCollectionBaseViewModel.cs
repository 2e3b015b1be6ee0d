/*
 * Base view model for path collections. It holds the NumMap list of display numbers, the path
 * type, the path instances and a statistics manager. Assigning NumMap raises NumMapChanged, and
 * assigning StatisticsManager raises a property change for bindings.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class PathCollectionBaseViewModel : UIFramework.ViewModel
    {
        #region Properties

        public List<int> NumMap
        {
            // While the field is null, each get returns a new empty list, so items added to it are
            // lost.
            get { return _numMap ?? new List<int>(); }
            protected set
            {
                // There is no equality check, so every assignment fires NumMapChanged, even when
                // the same list is assigned again.
                _numMap = value;
                // Notify listeners of the numMap change
                OnNumMapChanged();  
            }
        }
        private List<int> _numMap;

        public PathTypeDetailsViewModel PathsType { get; protected set; }

        public List<PathInstanceViewModel> PathsList { get; protected set; }

        public PathCollectionStatisticsManager StatisticsManager
        {
            get { return _pathStatsMgr; }
            set
            {
                _pathStatsMgr = value;
                OnPropertyChanged("StatisticsManager");
            }
        }
        private PathCollectionStatisticsManager _pathStatsMgr;

        #endregion Properties

        #region Events

        #region Num Map Changed

        /// <summary>
        /// Indentifies that NumMap has changed
        /// </summary>
        public event EventHandler NumMapChanged;

        /// <summary>
        /// Fires the NumMapChanged event
        /// </summary>
        protected virtual void OnNumMapChanged()
        {
            NumMapChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Num Map Changed

        #endregion Events
    }
}
