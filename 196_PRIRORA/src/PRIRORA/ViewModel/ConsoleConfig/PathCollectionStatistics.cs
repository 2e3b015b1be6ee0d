/*
 * Holds Total, Pre and Post instance counters for a path collection, optionally tied to a format
 * through FormatId. Most writes go through CopyValueToData, which stores the value, raises a
 * property change named after the counter, and also raises TotalInstancesCounterChanged for Total.
 * In the live family, the parameterless constructor creates an assigner control whose
 * RealAsIntValue drives the Total counter, and the copy constructor mirrors another instance's
 * Total. Within this class, only the public property setters raise CounterChanged; Increment,
 * SetCounter, ClearCounters and assigner updates do not.
 */
using System;
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using static PRIRORA.ConfigImportExport.FormatUtilities;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    using static ConsoleConfigurationUtils;

    public class PathCollectionStatistics : PRIRORA.UIFramework.ViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// FormatId comes from the name, counters start at 0 and no assigner control is created, so
        /// LoadInScope and RequestSetNumberOfPathsUsed do nothing for this instance.
        /// </summary>
        public PathCollectionStatistics(FormatName name)
        {
            this.FormatId = GetFormatId(name);
        }

        /// <summary>
        /// Takes only the Total counter from the backing statistics and, where the backing has the
        /// assigner-backed total (live family), keeps following it; FormatId stays unset and Pre and
        /// Post start at 0.
        /// </summary>
        public PathCollectionStatistics(PathCollectionStatistics statistics)
        {
            // Copy the statistics data of the backing format that is passed in
            if (statistics.TotalUsedPathsViewModel == null)
            {
                // Without an assigner on the backing instance, this is a one-time snapshot and
                // later changes to the backing total are not followed.
                CopyValueToData(ref totalInstancesCounter, CounterType.Total, statistics.TotalInstancesCounter);
                return;
            }
            CopyValueToData(ref totalInstancesCounter, CounterType.Total, statistics.TotalUsedPathsViewModel.RealAsIntValue);
            // The subscription routes the backing assigner's later values into this instance's
            // Total counter through Update, and keeps this instance referenced by that control.
            statistics.TotalUsedPathsViewModel.RealAsIntValueChanged += Update;
        }

        public PathCollectionStatistics()
        {
            // Outside the live family, TotalUsedPathsViewModel stays null and the Total counter
            // changes only through the counter methods.
            if (Options.Options.IsLiveFamily)
            {
                TotalUsedPathsViewModel = new RealAsIntAssignerControlViewModel();
                TotalUsedPathsViewModel.RealAsIntValueChanged += UpdateFromTotalUsedPaths;
            }
        }

        RealAsIntAssignerControlViewModel TotalUsedPathsViewModel { get; set; }

        /// <summary>
        /// Passed to BuildAssignerControl in LoadInScope, so it should be set before the instance
        /// is loaded into a scope.
        /// </summary>
        public string ControlName { get; set; }

        public FormatId FormatId { get; private set; }

        private int totalInstancesCounter;
        private int preInstancesCounter;
        private int postInstancesCounter;

        public int TotalInstancesCounter
        {
            get { return totalInstancesCounter; }
            set
            {
                // Assigning the current value raises no events at all.
                if (totalInstancesCounter == value) return;
                // The arguments carry a two-item list: the counter type as an int, then the new
                // value; setting Total to 5 sends {(int)CounterType.Total, 5}.
                OnCounterChanged(new IntListValueEventArgs(
                    new List<int> { (int)CounterType.Total, (int)value })); 
                OnPropertyChanged(nameof(TotalInstancesCounter));
            }
        }

        public int PreInstancesCounter
        {
            get { return preInstancesCounter; }
            set
            {
                if (preInstancesCounter == value) return;
                OnCounterChanged(new IntListValueEventArgs(
                    new List<int> { (int)CounterType.Pre, (int)value }));
                OnPropertyChanged(nameof(PreInstancesCounter));
            }
        }
        public int PostInstancesCounter
        {
            get { return postInstancesCounter; }
            set
            {
                if (postInstancesCounter == value) return;
                OnCounterChanged(new IntListValueEventArgs(
                    new List<int> { (int)CounterType.Post, (int)value }));
                OnPropertyChanged(nameof(PostInstancesCounter));
            }
        }

        public event EventHandler CounterChanged;
        protected virtual void OnCounterChanged(IntListValueEventArgs e)
        {
            EventHandler handler = CounterChanged;
            // The sender is always this instance, which FormatsManagerViewModel passes on as is.
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Raised on every Total write made through CopyValueToData, even when the value has not
        /// changed.
        /// </summary>
        public event EventHandler TotalInstancesCounterChanged;

        private void OnTotalInstancesCounterChanged()
        {
            TotalInstancesCounterChanged?.Invoke(this, EventArgs.Empty);
        }

        void Update(object sender, EventArgs e)
        {
            RealAsIntAssignerControlViewModel realAsIntAssignerControlViewModel = 
                sender as RealAsIntAssignerControlViewModel;
            // A sender of any other type is ignored and leaves the counter unchanged.
            if (realAsIntAssignerControlViewModel == null)
                return;
            CopyValueToData(ref totalInstancesCounter, CounterType.Total, realAsIntAssignerControlViewModel.RealAsIntValue);
        }

        /// <summary>
        /// A counter type outside the three cases is ignored silently, unlike in SetCounter and
        /// GetCounterByType, which throw.
        /// </summary>
        public void Increment(CounterType type)
        {
            switch (type)
            {
                case CounterType.Total:
                    AddOneToValueAndCopy(ref totalInstancesCounter, CounterType.Total);
                    break;
                case CounterType.Pre:
                    AddOneToValueAndCopy(ref preInstancesCounter, CounterType.Pre);
                    break;
                case CounterType.Post:
                    AddOneToValueAndCopy(ref postInstancesCounter, CounterType.Post);
                    break;
            }
        }

        public void ClearCounters()
        {
            // Property changes fire for all three counters even when they are already 0.
            CopyValueToData(ref totalInstancesCounter, CounterType.Total, 0);
            CopyValueToData(ref preInstancesCounter, CounterType.Pre, 0);
            CopyValueToData(ref postInstancesCounter, CounterType.Post, 0);
        }

        void AddOneToValueAndCopy(ref int counter, CounterType counterType)
        {
            // Reads the current value and writes it plus one; a counter at 4 becomes 5 and raises
            // its property change.
            CopyValueToData(ref counter, counterType, counter + 1);
        }

        void UpdateFromTotalUsedPaths(object sender, EventArgs e)
        {
            // Runs only for live-family instances, whose own assigner value becomes the Total
            // counter.
            CopyValueToData(ref totalInstancesCounter, CounterType.Total, TotalUsedPathsViewModel.RealAsIntValue);
        }

        public void SetCounter( CounterType counterType, int newValue)
        {
            switch (counterType)
            {
                case CounterType.Total:
                    CopyValueToData(ref totalInstancesCounter, counterType, newValue);
                    break;
                case CounterType.Pre:
                    CopyValueToData(ref preInstancesCounter, counterType, newValue);
                    break;
                case CounterType.Post:
                    CopyValueToData(ref postInstancesCounter, counterType, newValue);
                    break;
                default:
                    // Any counter type outside Total, Pre and Post throws instead of being
                    // ignored.
                    throw new Exception(nameof(PathCollectionStatistics) + " | SetCounter cannot update counter type: "
                        + counterType);
            }
        }

        void CopyValueToData(ref int counter, CounterType counterType, int newCounterValue)
        {
            counter = newCounterValue;
            // The name is built from the enum member, so Total gives "TotalInstancesCounter";
            // renaming either the enum members or the counter properties would stop bindings from
            // refreshing.
            string eventArgsName = counterType.ToString() + "InstancesCounter";
            OnPropertyChanged(eventArgsName);

            // Total events need to be updated separately, as they are used whenever the total number
            //  of paths is requested from the count managers (GetPathTotals)
            if(counterType == CounterType.Total)
                OnTotalInstancesCounterChanged();
        }

        public int GetCounterByType(CounterType counterType)
        {
            switch(counterType)
            {
                case CounterType.Total:
                    // Reads through the public properties, which return the backing fields.
                    return TotalInstancesCounter;
                case CounterType.Pre:
                    return PreInstancesCounter;
                case CounterType.Post:
                    return PostInstancesCounter;
                default:
                    throw new Exception(nameof(PathCollectionStatistics) + " | GetCounterType cannot find counter type: "
                        + counterType);
            }
        }

        public void LoadInScope(AssignerScope scope)
        {
            // With no assigner control this does nothing, so the instance can be loaded in a scope
            // in any family.
            TotalUsedPathsViewModel?.BuildAssignerControl(scope, ControlName);
        }

        public void RequestSetNumberOfPathsUsed(int newNumberOfPathsUsed)
        {
            // Only asks the assigner for the new value; the Total counter changes later, if and
            // when RealAsIntValueChanged fires and UpdateFromTotalUsedPaths copies it.
            TotalUsedPathsViewModel?.RequestSetValue(newNumberOfPathsUsed);
        }
    }
}
