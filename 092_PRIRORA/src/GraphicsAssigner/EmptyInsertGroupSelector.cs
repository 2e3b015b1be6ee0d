using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner {
    /// <summary>
    /// Selector for deciding which function to insert.
    /// </summary>
    internal abstract class EmptyInsertGroupSelector : InsertGroupSelector {

        /// <summary>
        /// Constructor.
        /// </summary>
        private EmptyInsertGroupSelector() : base(null, null, null, null, null, null) {
        }

        /// <summary>
        /// Returns the name of the group; always empty.
        /// </summary>
        /// <param name="pathFunctionGroupSpecifier">The specifier that defines which group to get.</param>
        /// <returns>An empty string.</returns>
        protected override string GetGroupName(FunctionGroupSpecifier pathFunctionGroupSpecifier) {
            // Every group gets the same empty name.
            return string.Empty;
        }

        /// <summary>
        /// Handles events when the selected effects slot ID changes; does nothing.
        /// </summary>
        /// <param name="insertFunctionGroupSpecifier">The current insert function group specifier.</param>
        /// <param name="rackSlotId">The current effects rack slot ID value.</param>
        protected override void SlotChanged(FunctionGroupSpecifier insertFunctionGroupSpecifier, EffectsRackSlotIdValueEventArgs rackSlotId) {
        }
    }
}
