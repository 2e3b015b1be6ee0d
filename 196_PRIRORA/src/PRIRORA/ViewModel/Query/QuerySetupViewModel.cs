/*
 * Holds the query setup for one or more switch paths. Each PathsSpecifier gets a
 * QueryPathViewModel with query, show and VCA mode containers. LoadInScope must run before the
 * modes can send anything: it rebuilds every path, and for the primary regularity it creates each
 * mode's control and assigns it to a matching function in the assigner's static directory at the
 * given location.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Query
{
    public sealed class QuerySetupViewModel : UIFramework.ViewModel
    {
        public QuerySetupViewModel(params SwitchFollowing.PathsSpecifier[] pathTypes)
        {
            pathTypes.SelectMany(pathType => pathType.Regularities).ToArray();         
            // One QueryPathViewModel per specifier, in the given order; an empty array gives an
            // empty list.
            PathTypesSettings = new BindingList<QueryPathViewModel>(pathTypes.Select(pathType => new QueryPathViewModel(pathType)).ToArray());
            AddChildren(PathTypesSettings);
        }

        public BindingList<QueryPathViewModel> PathTypesSettings { get; private set; }

        /// <summary>
        /// Loads the given settings the values in the given scope at the given function location.
        /// </summary>
        public void LoadInScope(AssignerScope scope, AssignerFunctionLocation functionsLocation)
        {
	        // Rebuilds every path, which creates the mode controls that SetControlState depends
	        // on.
	        foreach (var querySendPath in PathTypesSettings)
	        {
		        querySendPath.RebuildDirectory(scope, functionsLocation);
	        }
        }
    }

    public class QueryPathViewModel : UIFramework.ViewModel
    {
        private readonly QueryModesViewModel queryModes;
        private readonly ShowModesViewModel showModes;
        private readonly VcaQueryModesViewModel vcaQueryModes;

        #region Constructors

        public QueryPathViewModel(SwitchFollowing.PathsSpecifier pathsSpecifier)
        {
            PathsSpecifier = pathsSpecifier;
            // The three containers are registered as children, and their read-only collections are
            // exposed directly below.
            AddChildren(queryModes = new QueryModesViewModel(), showModes = new ShowModesViewModel(), vcaQueryModes = new VcaQueryModesViewModel(pathsSpecifier));
            QueryModes = queryModes.QueryModes;
            ShowModes = showModes.ShowModes;
			VcaQueryModes = vcaQueryModes.VcaModes;
        }

        #endregion

        #region Public Properties

        public ReadOnlyObservableCollection<QueryModeViewModel> QueryModes { get; private set; }
		public ReadOnlyObservableCollection<ShowModeViewModel> ShowModes { get; private set; }
		public ReadOnlyObservableCollection<VcaQueryModeViewModel> VcaQueryModes { get; private set; }
		public SwitchFollowing.PathsSpecifier PathsSpecifier { get; }

	    #endregion

        #region Private Methods

        internal void RebuildDirectory(AssignerScope scope, AssignerFunctionLocation location)
        {
            foreach (var regularity in PathsSpecifier.Regularities)
            {
                // Controls are generated only for the primary regularity; every other regularity
                // in the list is skipped.
                if (regularity == PathsSpecifier.PrimaryRegularity)
                {                   
                    // Query
                    foreach (var query in QueryModes)
                    {
                        var controlId = query.GenerateControlId(regularity, scope);

                        if (controlId != null)
                        {
                            RemoveControlWindow(controlId, location);
                        }
                    }

					// Show
					foreach (var query in ShowModes)
					{
						var controlId = query.GenerateControlId(regularity, scope);

						if (controlId != null)
						{
							RemoveControlWindow(controlId, location);
						}
					}

					// VCA
					foreach (var query in VcaQueryModes)
					{
						var controlId = query.GenerateControlId(regularity, scope);

						if (controlId != null)
						{
							RemoveControlWindow(controlId, location);
						}
					}
				}
            }
        }

        private static void RemoveControlWindow(ControlId controlId, AssignerFunctionLocation location)
        {
            // Assigns the control to a function id with the same name, regularity, regular and
            // index, in the static directory at the given location.
            AssignerLib.Assigner.TheAssigner.AssignById(controlId, AssignerControlLocation.StaticDirectory,
                new FunctionId(controlId.Name, controlId.Regularity, controlId.Regular, controlId.Index), location);
        }

        #endregion
    }
}
