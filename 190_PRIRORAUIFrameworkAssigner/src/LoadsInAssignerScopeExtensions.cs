using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Builds a view model's controls in a scope from the view model itself (067's up mixer builds its own controls
    /// this way, after loading its scoped children).
    /// </summary>
    public static class LoadsInAssignerScopeExtensions
    {
        /// <summary>The same as the scope's BuildAssignerControls; returns the scope.</summary>
        public static AssignerScope BuildAssignerControls(
            this ILoadsInAssignerScope loader,
            AssignerScope scope,
            Dictionary<IBuildsAssignerControl, string> controlNameByBuilder)
        {
            return scope.BuildAssignerControls(controlNameByBuilder);
        }
    }
}
