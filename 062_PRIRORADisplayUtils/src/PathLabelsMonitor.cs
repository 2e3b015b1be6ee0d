/*
 * Keeps a process-wide cache of path labels per regularity and regular, filled from the assigner.
 * MonitorRegularities allocates storage for a regularity the first time it is named, and it
 * registers one event control per regular under the "PathLabel" function. Each DisplayChanged from
 * those controls writes the new label into the cache and then raises PathLabelChanged.
 * GetPathLabel reads the cache under the same lock. It returns null for unmonitored regularities,
 * out-of-range regulars and labels not yet received.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class PathLabelsMonitor
    {
        #region Public events
        public static event EventHandler<PathSpecifierEventArgs> PathLabelChanged;
        #endregion Public events

        #region Private static readonly fields
        private static readonly SeverityTraceSource _traceSource = new SeverityTraceSource("PathLabelsMonitor", SourceLevels.Warning);
        /// <summary>
        /// There is one slot per enum value, indexed by the value cast to int, up to the highest
        /// AssignerRegularity value.
        /// </summary>
        private static readonly string[][] _pathLabels = new string[Enum.GetValues(typeof(AssignerRegularity)).Cast<int>().Max() + 1][];
        private static readonly object _lock = new object();
        #endregion Private static readonly fields

        #region Public methods
        /// <summary>
        /// A regularity already monitored is skipped, since controls are registered only when its
        /// array is first allocated; this keeps each regular from getting a second control.
        /// </summary>
        public static void MonitorRegularities(System.Collections.Generic.IEnumerable<AssignerRegularity> pathRegularities)
        {
            lock (_lock)
            {
                // For each new regularity to be monitored create a new array to contain the labels.
                foreach (var regularity in pathRegularities)
                {
                    bool addRegularity = false;
                    int iregularity = (int) regularity;
                    if (_pathLabels[iregularity] == null)
                    {
                        // Sized so that AssignerRegularityHelper.Max(regularity) is the last valid
                        // index.
                        _pathLabels[iregularity] = new string[AssignerRegularityHelper.Max(regularity) + 1];
                        addRegularity = true;
                    }
                    
                    // Assign an EventAssignerControl to each of the regulars, so we will catch and store updates.
                    if (addRegularity)
                    {
                        foreach (var regular in AssignerRegularityHelper.AllRegulars(regularity))
                        {
                            var assignableControl = new EventAssignerControl("PathLabelMonitorControl", regularity, regular, 0);
                            assignableControl.DisplayChanged += OnPathLabelChanged;

                            var functionId = new FunctionId("PathLabel", regularity, regular, 0);
                            AssignerLib.Assigner.TheAssigner.AssignById(assignableControl, functionId, AssignerFunctionLocation.BeginningOfChain);
                        }
                    }
                }
            }
        }

        public static string GetPathLabel(AssignerRegularity regularity, int regular)
        {
            string pathLabel;
            
            lock (_lock)
            {
                int iregularity = (int) regularity;
                if (_pathLabels[iregularity] != null)
                {
                    // A negative or too-large regular is traced as an error and returns null, the
                    // same value returned for an unmonitored regularity or a label not yet
                    // received.
                    if (regular < 0 || regular >= _pathLabels[iregularity].Length)
                    {
                        _traceSource.TraceEvent(TraceEventType.Error, "GetPathLabel given invalid regular {0} for regularity {1}.", regular, regularity);
                        return null;
                    }
                    
                    pathLabel = _pathLabels[iregularity][regular];
                }
                else
                {
                    return null;
                }
            }

            return pathLabel;
        }
        #endregion Public methods

        #region Private methods
        private static void OnPathLabelChanged(object sender, ValueEventArgs e)
        {
            string pathLabel;

            // A NameDisplayValueEventArgs supplies its LongName and a TextValueEventArgs its
            // TxtValue; any other argument type sets the stored label to null.
            var nameDisplay = e as NameDisplayValueEventArgs;
            if (nameDisplay != null)
            {
                pathLabel = nameDisplay.LongName;
            }
            else
            {
                var textValue = e as TextValueEventArgs;
                if (textValue != null)
                    pathLabel = textValue.TxtValue;
                else
                    pathLabel = null;
            }

            var control = (AssignableControl) sender;
            UpdatePathLabel(control.Regularity, control.Regular, pathLabel);
        }

        private static void UpdatePathLabel(AssignerRegularity regularity, int regular, string pathLabel)
        {
            lock (_lock)
            {
                // The slot exists because each sending control was created only after its
                // regularity's array was allocated.
                _pathLabels[(int) regularity][regular] = pathLabel;
            }

            // Raised after the lock is released, so subscriber code never runs while _lock is
            // held.
            OnPathLabelChanged(new PathSpecifierEventArgs(regularity, regular));
        }

        private static void OnPathLabelChanged(PathSpecifierEventArgs e)
        {
            // The delegate is copied first so that an unsubscribe on another thread between the
            // check and the call cannot leave it null; sender is null because the class is static.
            var handler = PathLabelChanged;
            if (handler != null) handler(null, e);
        }
        #endregion Private methods
    }
}
