using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using RalneRen.Platform;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using static PRIRORA.NetworkTypes.Constants.PathDisplayNumMapConstants;

namespace PRIRORA.RalneRen.Platform.PathNumberMapViewer
{
    /// <summary>
    /// The main viewer class which gives callers a view of the numbering mapping.
    /// </summary>
    public class PathNumMapViewer
    {
        public event EventHandler<AssignerRegularityEventArgs> MapChanged = null;

        protected void OnMapChanged(AssignerRegularityEventArgs e)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call does not cause a null reference.
            EventHandler<AssignerRegularityEventArgs> method = MapChanged;
            if (method != null)
            {
                method(this, e);
            }
        }

    #region statics and construction

        public static PathNumMapViewer TheViewer
        {
            get
            {
                // Valid only after the single PathNumMapViewer constructor has run.
                PriroraAssert.Assert(s_theManager != null);
                return s_theManager;
            }
        }

        public PathNumMapViewerControl GetMapViewerControl(AssignerRegularity regularity)
        {
            PathNumMapViewerControl servant;
            m_mapViewerControls.TryGetValue(regularity, out servant);
            return servant;
        }

        public PathNumMapViewer()
        {
            // Only one viewer may exist; the constructor registers itself as the shared instance.
            PriroraAssert.Assert(s_theManager == null, "PathNumMapViewer() already created.");
            // One control is made for each mapped regularity; regularities not listed fall back to
            // identity mappings in the lookups below.
            foreach (MapConfigData mapping in MappedRegularities)
            {
                AssignerRegularity regularity = mapping.Regularity;
                m_mapViewerControls.Add(regularity, new PathNumMapViewerControl(regularity, this));
            }
            s_theManager = this;
        }

    #endregion
    #region public rack interface to the numbering

        /// <summary>
        /// Returns true if the path is displayed in the numbering system (rather than not being displayable).
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <param name="regular">The assigner regular</param>
        /// <returns>true if the path is displayed in the numbering system, false otherwise.</returns>
        public bool PathDisplayed(AssignerRegularity regularity, int regular)
        {
            PriroraAssert.Assert(regular >= 0, "PathNumMapViewer.PathDisplayed passed invalid regular");
            // -1 is the marker for a path that is mapped but not shown, and for a regular outside
            // the map.
            return GetDisplayNumber(regularity, regular) != -1;
        }

        /// <summary>
        /// Returns the configured number for this regularity-regular path.  The return value will be -1 if 
        /// the path is mapped in this module but is not displayable.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <param name="regular">The assigner regular</param>
        /// <returns>The display number for this path, with the regular itself being returned if the regularity is unknown to this numbering system.</returns>
        public int GetDisplayNumber(AssignerRegularity regularity, int regular)
        {
            PriroraAssert.Assert(regular >= 0, "PathNumMapViewer.GetDisplayNumber passed invalid regular");
            PathNumMapViewerControl mapViewer;
            if (m_mapViewerControls.TryGetValue(regularity, out mapViewer))
            {
                IReadOnlyList<int> map = mapViewer.DisplayNumbers;
                // A regular beyond the received map, for example 10 against a map of 8 entries,
                // counts as not displayed.
                if (regular >= 0 && regular < map.Count)
                {
                    return map[regular];
                }
                return -1;
            }
            // Unmapped regularities use identity numbering, so regular 5 displays as 5.
            return regular;
        }

        /// <summary>
        /// Looks up the assigner path from the supplied display number.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <param name="displayNumber">The display number from the rack panel etc.</param>
        /// <returns>The assigner regular for the given display number, or null if the display number is unknown.</returns>
        public int? GetRegular(AssignerRegularity regularity, int displayNumber)
        {
            // -1 is reserved as the not-displayed marker and can never be a display number.
            PriroraAssert.Assert(displayNumber != -1);
            int regular;
            if (GetDisplayToRegular(regularity).TryGetValue(displayNumber, out regular))
            {
                return regular;
            }
            return null;
        }

        /// <summary>
        /// Returns the regular values which should be displayed for this regularity.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns>The array of regular values which should be displayed for this regularity.</returns>
        public IReadOnlyList<int> GetVisibleRegulars(AssignerRegularity regularity)
        {
            PathNumMapViewerControl mapViewer;
            if (m_mapViewerControls.TryGetValue(regularity, out mapViewer))
            {
                return mapViewer.VisibleRegulars;
            }
            return GetDefaultRegulars(regularity);
        }

        /// <summary>
        /// Returns the display numbers which should be displayed for this regularity, in display order.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns>The array of display numbers which should be displayed for this regularity (these will be defined, do not need to check with PathDisplayed, and will be sorted by their display number).</returns>
        public IReadOnlyList<int> GetVisibleDisplayNumbers(AssignerRegularity regularity)
        {
            PathNumMapViewerControl mapViewer;
            if (m_mapViewerControls.TryGetValue(regularity, out mapViewer))
            {
                return mapViewer.VisibleDisplayNumbers;
            }
            // With no mapping, the display numbers are the regulars themselves.
            return GetDefaultRegulars(regularity);
        }

        /// <summary>
        /// Returns the array of display numbers, indexed by regular.  Unmapped regulars have a value of -1.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns>The array of display numbers for the indexed regular.</returns>
        public IReadOnlyList<int> GetDisplayNumbers(AssignerRegularity regularity)
        {
            PathNumMapViewerControl mapViewer;
            if (m_mapViewerControls.TryGetValue(regularity, out mapViewer))
            {
                return mapViewer.DisplayNumbers;
            }
            return GetDefaultRegulars(regularity);
        }

        /// <summary>
        /// Returns true if the display numbers returned by GetVisibleDisplayNumbers are continuous.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns>true if the display numbers will be continuous.</returns>
        public bool VisibleDisplayNumbersAreContiguous(AssignerRegularity regularity)
        {
            PathNumMapViewerControl mapViewer;
            // A regularity without a mapping uses identity numbering, so it counts as contiguous.
            return !m_mapViewerControls.TryGetValue(regularity, out mapViewer) || mapViewer.VisibleDisplayNumbersAreContiguous;
        }

        /// <summary>
        /// Returns a dictionary which maps display numbers back to regular values for a particular regularity.  For a
        /// regularity without a mapping, the identity mapping over all its regulars is returned.
        /// </summary>
        /// <param name="regularity">The assigner regularity.</param>
        /// <returns>The dictionary mapping the regular</returns>
        public Dictionary<int, int> GetDisplayToRegular(AssignerRegularity regularity)
        {
            PathNumMapViewerControl mapViewer;
            if (m_mapViewerControls.TryGetValue(regularity, out mapViewer))
            {
                return mapViewer.DisplayToRegular;
            }
            // Identity dictionary, for example {0:0, 1:1, 2:2}, for regularities without a
            // mapping.
            return GetDefaultRegulars(regularity).ToDictionary(display => display, display => display);
        }

        internal void NotifyMapChanged(AssignerRegularity regularity)
        {
            OnMapChanged(new AssignerRegularityEventArgs(regularity));
        }

    #endregion
    #region private helper methods

        private IReadOnlyList<int> GetDefaultRegulars(AssignerRegularity regularity)
        {
            IReadOnlyList<int> results;
            // The default sets are static and shared by all callers, so building and caching them
            // is serialised.
            lock (s_regularArrayAccess)
            {
                if (!s_defaultRegularSets.TryGetValue(regularity, out results))
                {
                    // The list is built once per regularity and cached; later calls return the
                    // same list.
                    results = AssignerRegularityHelper.AllRegulars(regularity).ToList();
                    s_defaultRegularSets[regularity] = results;
                }
            }
            return results;
        }

        private static readonly Dictionary<AssignerRegularity, IReadOnlyList<int>> 
            s_defaultRegularSets = new Dictionary<AssignerRegularity, IReadOnlyList<int>>();
        private static readonly object s_regularArrayAccess = new object();

        private readonly Dictionary<AssignerRegularity, PathNumMapViewerControl> m_mapViewerControls =
            new Dictionary<AssignerRegularity, PathNumMapViewerControl>();
        private static PathNumMapViewer s_theManager;
    #endregion
    }

    /// <summary>
    /// Config FunctionViewerControl which holds the display number map for one path regularity.
    /// </summary>
    public class PathNumMapViewerControl : FunctionViewerControl
    {
        /// <summary>
        /// The config function name is the regularity name with "PathDisplayNumMap" appended,
        /// shared across all panels.
        /// </summary>
        public PathNumMapViewerControl (AssignerRegularity pathRegularity, PathNumMapViewer pathNumMapViewer)
            : base(new NetworkFunctionId(pathRegularity.ToString() + "PathDisplayNumMap", AssignerRegularity.CommonAcrossAllPanels,
                                         0, 0, AssignerFunctionLocation.Config), null)
        {
            m_pathRegularity = pathRegularity;
            m_pathNumMapViewer = pathNumMapViewer;
        }

        public AssignerRegularity PathRegularity { get { return m_pathRegularity; } }

        public IReadOnlyList<int> DisplayNumbers { get { return m_DisplayNumbers; } }

        public Dictionary<int, int> DisplayToRegular { get { return m_DisplayToRegular; } }

        public IReadOnlyList<int> VisibleDisplayNumbers { get { return m_visibleDisplayNumbers; } }

        public IReadOnlyList<int> VisibleRegulars { get { return m_visibleRegulars; } }

        public bool VisibleDisplayNumbersAreContiguous
        {
            get { return m_visibleDisplayNumbersAreContiguous; }
            set { m_visibleDisplayNumbersAreContiguous = value; }
        }

        /// <seealso cref="FunctionViewerControl.FunctionValueChanged"/>
        private void UpdateMaps()
        {
            IReadOnlyList<int> updatedDisplayNumbers = GetLastDisplayNumMap();
            // The list index is the regular, so the map [3, -1, 1] gives pairs (3,0) and (1,2)
            // once hidden entries are dropped.
            IEnumerable<DisplayNumAndRegular<int,int>> effectiveDisplays =
                updatedDisplayNumbers
                    .Select((displayNumber, regular) => new DisplayNumAndRegular<int, int>(displayNumber, regular))
                    .Where(item => item.DisplayNum != -1);

            Dictionary<int, int> updatedDisplayToRegular = new Dictionary<int, int>();
            foreach (DisplayNumAndRegular<int,int> pair in effectiveDisplays)
            {
                // If two regulars share one display number, the lower regular wins the reverse
                // lookup.
                if (!updatedDisplayToRegular.ContainsKey(pair.DisplayNum))
                {
                    updatedDisplayToRegular.Add(pair.DisplayNum, pair.Regular);
                }
            }

            // Display numbers are deduplicated and sorted, so [3, -1, 1, 3] gives [1, 3].
            List<int> updatedVisibleDisplayNumbers =
                (from displayNumber in updatedDisplayNumbers where displayNumber != -1 select displayNumber).Distinct().OrderBy(
                    display => display).ToList();

            // Regulars keep their index order, so the same map gives visible regulars [0, 2, 3].
            List<int> updatedVisibleRegulars =
                updatedDisplayNumbers.Select((displayNumber, regular) => displayNumber == -1 ? -1 : regular)
                .Where(regular => regular != -1).ToList();

            // All maps are rebuilt first and then assigned together, so they describe the same
            // received value.
            m_DisplayNumbers = updatedDisplayNumbers;
            m_DisplayToRegular = updatedDisplayToRegular;
            m_visibleDisplayNumbers = updatedVisibleDisplayNumbers;
            m_visibleRegulars = updatedVisibleRegulars;
            m_visibleDisplayNumbersAreContiguous = AreContiguous(updatedVisibleDisplayNumbers);
        }

        /// <seealso cref="FunctionViewerControl.FunctionValueChanged"/>
        protected override void FunctionValueChanged()
        {
            // The maps are rebuilt before listeners are notified, so handlers read the new
            // numbering.
            UpdateMaps();
            if (m_pathNumMapViewer != null)
            {
                m_pathNumMapViewer.NotifyMapChanged(m_pathRegularity);
            }
        }

        private IReadOnlyList<int> GetLastDisplayNumMap()
        {
            IReadOnlyList<int> result = null;
            lock (m_dataLock)
            {
                if (m_lastValue == null)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                                       "PathNumMapViewerControl has no value for function {0}", m_functionId);
                }
                else
                {
                    PathDisplayNumMapValueEventArgs displayNumMapValue = m_lastValue as PathDisplayNumMapValueEventArgs;
                    if (displayNumMapValue == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                                           "PathNumMapViewerControl value is not PathDisplayNumMapValueEventArgs for function {0} (it's {1})",
                                           m_functionId, m_lastValue.GetType());
                    }
                    else
                    {
                        result = displayNumMapValue.DisplayNumMap;
                    }
                }
            }
            // A missing or wrong-type value gives an empty map, so every regular for this
            // regularity reads as not displayed.
            return result ?? new List<int>();
        }

        private static bool AreContiguous(List<int> values)
        {
            // Needs strictly consecutive values: [1,2,3] is contiguous and [1,3] is not; empty and
            // single-entry lists count as contiguous.
            for (int i = 1; i < values.Count; ++i)
            {
                if (values[i] != values[i - 1] + 1)
                {
                    return false;
                }
            }
            return true;
        }

        private readonly AssignerRegularity m_pathRegularity;
        private IReadOnlyList<int> m_DisplayNumbers = new List<int>();
        private Dictionary<int, int> m_DisplayToRegular = new Dictionary<int, int>();
        private List<int> m_visibleDisplayNumbers = new List<int>();
        private List<int> m_visibleRegulars = new List<int>();
        private bool m_visibleDisplayNumbersAreContiguous;
        private readonly PathNumMapViewer m_pathNumMapViewer;
    }
}
