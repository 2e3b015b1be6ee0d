/*
 * Builds the broadcast query setup page from an inner query setup view model and one LED switch,
 * both added as children in the constructor. The inner model is given a fixed set of seven named
 * path groups, and the constructor then reads it once to build a DataMatrix for display. The
 * matrix's rows are the query and show modes of the first path group, its columns are the path
 * groups, and each cell column holds two groups of that path's mode view models. LoadInScope binds
 * the switch by control name and then loads the inner model for the broadcast location.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using static PRIRORA.AssignerLib.Assigner;
using PRIRORA.DisplayUtils.DataProjection;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.SwitchFollowing;
using PRIRORA.ViewModel.Query;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class QuerySetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The inner model's class has the same simple name as this class, hence the full name; it
        /// is kept so LoadInScope can load it later.
        /// </summary>
        private PRIRORA.ViewModel.Query.QuerySetupViewModel queryMode;

        public QuerySetupViewModel()
        {
            AddChildren(
                FocusQueryModeStatus = new LedSwitchAssignerControlViewModel(),
                queryMode = new PRIRORA.ViewModel.Query.QuerySetupViewModel(QueryGrouping)
                );

            // Runs after AddChildren has created queryMode; the matrix is built once and holds the
            // mode view models themselves.
            DataMatrix = BuildMatrix(queryMode);
        }

        /// <summary>
        /// Static, so it is already initialised when the constructor passes it in, even though it
        /// is declared below.
        /// </summary>
        private static readonly PathsSpecifier[] QueryGrouping = {
            new PathsSpecifier(AssignerRegularity.InputChannel) {Name = "Chan"},
            new PathsSpecifier(AssignerRegularity.Master) {Name = "Master"},
            new PathsSpecifier(AssignerRegularity.Stem) {Name = "Stem"},
            new PathsSpecifier(AssignerRegularity.Aux) {Name = "Aux"},
            new PathsSpecifier(AssignerRegularity.MixMinus) {Name = "Mix Minus"},
            new PathsSpecifier(AssignerRegularity.Track) {Name = "Track"},
            new PathsSpecifier(AssignerRegularity.Vca) {Name = "VCA"},
        };

        public LedSwitchAssignerControlViewModel FocusQueryModeStatus { get; private set; }

        public DataMatrix DataMatrix { get; private set; }

        /// <summary>
        /// The rows are labelled from PathTypesSettings[0] alone, so that entry must exist; an
        /// empty list would throw at the index below.
        /// </summary>
        private static DataMatrix BuildMatrix(PRIRORA.ViewModel.Query.QuerySetupViewModel queryMode)
        {
            var columnOne = new List<AxisEntry>();
            {
                var pathSpecifier = queryMode.PathTypesSettings[0];
                foreach (var queryModeViewModel in pathSpecifier.QueryModes)
                {
                    // Each query mode of the first path group becomes one row header, tagged so
                    // that all of them fall under the "Query Mode" group.
                    var queryGroupingAxis = new GroupedAxisEntry(queryModeViewModel)
                    {
                        Grouping = "QueryGrouping",
                        Key = "Query Mode"
                    };
                    columnOne.Add(queryGroupingAxis);
                }
                foreach (var showModeViewModel in pathSpecifier.ShowModes)
                {
                    // Show modes follow the query modes as a second row group, so the header order
                    // is all query modes, then all show modes.
                    var showGroupingAxis = new GroupedAxisEntry(showModeViewModel)
                    {
                        Grouping = "ShowGrouping",
                        Key = "Show Mode"
                    };
                    columnOne.Add(showGroupingAxis);
                }
            }

            // One column header per path group; with the seven entries in QueryGrouping this gives
            // seven columns if the inner model keeps one entry per group.
            var enumerable = new List<AxisEntry>();
            foreach (var queryPathViewModel in queryMode.PathTypesSettings)
            {
                var item = new AxisEntry(queryPathViewModel);
                enumerable.Add(item);
            }
            // Each column has two data groups, query modes then show modes, in the same order as
            // the row groups in columnOne.
            var dataMatrix = new List<IEnumerable<DataPointGroup>>();
            foreach (var queryPathViewModel in queryMode.PathTypesSettings)
            {
                var dataPointGroups = new List<DataPointGroup>();
                dataPointGroups.Add(new DataPointGroup(queryPathViewModel.QueryModes));
                dataPointGroups.Add(new DataPointGroup(queryPathViewModel.ShowModes));
                dataMatrix.Add(dataPointGroups);
            }
            return new DataMatrix(dataMatrix, (IEnumerable<AxisEntry>) columnOne, enumerable);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                {FocusQueryModeStatus, "FocusFaderQueryModeCtrl"},
            });
            queryMode.LoadInScope(assignerScope, AssignerFunctionLocation.Broadcast);
        }

        /// <summary>
        /// Copies the given sequence with ToArray, so later changes to the source are not seen; a
        /// null source throws.
        /// </summary>
        public class DataPointGroup : Collection<object>, IGroupedData
        {
            public DataPointGroup(IEnumerable<object> objects)
                : base(objects.ToArray()) { }
        }

    }
}
