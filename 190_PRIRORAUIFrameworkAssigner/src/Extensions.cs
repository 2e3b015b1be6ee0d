namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using NetworkTypes;

    /// <summary>
    /// Extension methods for assigner.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Assigns the control to function.
        /// </summary>
        /// <param name="viewModel">The view model being extended.</param>
        /// <param name="directlyAssignedFunctionId">The directly assigned function identifier.</param>
        /// <returns><code>true</code> if the view model has built a control to assign, <code>false</code> otherwise.</returns>
        public static bool AssignControlToFunction(
            this AssignerControlViewModel viewModel,
            NetworkFunctionId directlyAssignedFunctionId)
        {
            // If no control has been built, there is no ControlId, so nothing is assigned and
            // false is returned.
            if (!viewModel.HasBuiltControl)
            {
                return false;
            }

            // The control is always assigned as Remote, while the function side uses the location
            // carried by the function id.
            AssignerLib.Assigner.TheAssigner.AssignById(
                viewModel.ControlId,
                AssignerControlLocation.Remote,
                directlyAssignedFunctionId,
                directlyAssignedFunctionId.Location);

            return true;
        }

        /// <summary>
        /// Builds the automatic control and then assigns it to the supplied function in one hit.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="directlyAssignedFunctionId">The directly assigned function identifier.</param>
        public static void BuildAutomaticControlAndAssign(
            this AssignerControlViewModel viewModel,
            NetworkFunctionId directlyAssignedFunctionId)
        {
            // A scope with Regularity Never and an empty name builds a standalone control that is
            // not tied to a scope hierarchy.
            viewModel.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.Never }, string.Empty);

            // The result is dropped, so a failed build leaves the function unassigned with no
            // signal to the caller.
            AssignControlToFunction(viewModel, directlyAssignedFunctionId);
        }

        /// <summary>
        /// Uses the supplied loadable to load it into the supplied scope.
        /// </summary>
        /// <param name="scope">The scope in which to load the loadable.</param>
        /// <param name="scopeLoadables">The view model loadable by scope name prefix extension.</param>
        /// <returns>The supplied scope.</returns>
        public static AssignerScope Load(
            this AssignerScope scope,
            IEnumerable<ILoadsInAssignerScope> scopeLoadables)
        {
            // The sequence is enumerated once and loaded in order; a lazy query is evaluated at
            // this point.
            foreach (var scopeLoadable in scopeLoadables)
            {
                scopeLoadable.LoadInScope(scope);
            }

            return scope;
        }

        /// <summary>
        /// Uses the supplied loadable to load it into the supplied scope.
        /// </summary>
        /// <param name="scope">The scope in which to load the loadable.</param>
        /// <param name="scopeLoadables">The scope loadables.</param>
        /// <returns>The supplied scope.</returns>
        public static AssignerScope Load(
            this AssignerScope scope,
            params ILoadsInAssignerScope[] scopeLoadables)
        {
            foreach (var scopeLoadable in scopeLoadables)
            {
                scopeLoadable.LoadInScope(scope);
            }

            return scope;
        }

        /// <summary>
        /// Extends the supplied scope using the supplied prefix and then loads the supplied loadable into the extended scope.
        /// </summary>
        /// <param name="scope">The scope to be extended.</param>
        /// <param name="loadableByScopeNamePrefixExtension">The view model loadable by scope name prefix extension.</param>
        /// <returns>The supplied scope.</returns>
        public static AssignerScope ExtendAndLoad(
            this AssignerScope scope,
            Dictionary<string, ILoadsInAssignerScope> loadableByScopeNamePrefixExtension)
        {
            foreach (var kvp in loadableByScopeNamePrefixExtension)
            {
                // Each loadable gets its own extended scope built from its key, while the original
                // scope is returned unchanged so calls can be chained.
                kvp.Value.LoadInScope(scope.Extend(kvp.Key));
            }

            return scope;
        }

        /// <summary>
        /// Instructs the supplied builder to build a control using the supplied controlName within the supplied scope.
        /// </summary>
        /// <param name="scope">The scope in which to build the assigner control.</param>
        /// <param name="builder">The assigner control builder.</param>
        /// <param name="controlName">The name that will inform the remote device's hierarchy where, specifically, this control belongs.</param>
        /// <returns>The supplied scope.</returns>
        public static AssignerScope BuildAssignerControl(
            this AssignerScope scope,
            IBuildsAssignerControl builder,
            string controlName)
        {
            builder.BuildAssignerControl(scope, controlName);

            return scope;
        }

        /// <summary>
        /// Instructs the supplied builders to build controls using the supplied controlNames within the supplied scope.
        /// </summary>
        /// <param name="scope">The scope in which to build the assigner control.</param>
        /// <param name="controlNameByBuilder">The control name by assigner control builder.</param>
        /// <returns>The supplied scope.</returns>
        public static AssignerScope BuildAssignerControls(
            this AssignerScope scope,
            Dictionary<IBuildsAssignerControl, string> controlNameByBuilder)
        {
            // The order of building follows dictionary enumeration, so nothing should rely on one
            // control being built before another.
            foreach (var kvp in controlNameByBuilder)
            {
                kvp.Key.BuildAssignerControl(scope, kvp.Value);
            }

            return scope;
        }

        /// <summary>
        /// Instructs the builders to build controls under their names within the supplied scope (the same as the
        /// scope's BuildAssignerControls, called on the dictionary).
        /// </summary>
        public static AssignerScope BuildAssignerControls(
            this Dictionary<IBuildsAssignerControl, string> controlNameByBuilder,
            AssignerScope scope)
        {
            return scope.BuildAssignerControls(controlNameByBuilder);
        }
    }
}
