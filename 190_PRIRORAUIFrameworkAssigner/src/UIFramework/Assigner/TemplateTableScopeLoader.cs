using PRIRORA.UIFramework.Assigner;

namespace UIFramework.Assigner
{
	/// <summary>
	/// Nothing needs to be loaded in scope for template table view models
	/// </summary>
	internal abstract class TemplateTableScopeLoader : ILoadsInAssignerScope
	{
		/// <summary>
		/// Constructor
		/// </summary>
		protected TemplateTableScopeLoader() { }

		/// <summary>
		/// For the required interface
		/// </summary>
		/// <param name="assignerScope">Ignored</param>
		public void LoadInScope(AssignerScope assignerScope) { }
	}
}
