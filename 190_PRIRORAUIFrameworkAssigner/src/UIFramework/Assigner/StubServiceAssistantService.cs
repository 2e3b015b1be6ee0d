/*
 * Provides an abstract scope loadable whose LoadInScope ignores the given scope, so loading it
 * builds no controls.
 */
namespace UIFramework.Assigner
{
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// LoadInScope is not virtual, so subclasses cannot override it.
    /// </summary>
    internal abstract class StubServiceAssistantService : ILoadsInAssignerScope
    {
        protected StubServiceAssistantService()
        {
        }

        /// <inheritdoc />
        public void LoadInScope(AssignerScope assignerScope)
        {
        }
    }
}
