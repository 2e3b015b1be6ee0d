using System;

using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
    /// <summary>
    /// A very simple group assigner enabler, where the enable state can be explicitly set.
    /// 
	/// Examples:
	/// var enabled = SimpleGroupAssignerEnabler.AlwaysEnabled;
	/// var disabled = SimpleGroupAssignerEnabler.AlwaysDisabled;
    /// </summary>
    public class SimpleGroupAssignerEnabler : IHasGroupAssignmentEnableState
    {
        /// <summary>
        /// An Enabler that is always enabled.
        /// </summary>
        public static readonly SimpleGroupAssignerEnabler AlwaysEnabled =
            new SimpleGroupAssignerEnabler(GroupAssignerEnableState.Enabled);

        /// <summary>
        /// An Enabler that is always disabled.
        /// </summary>
        public static readonly SimpleGroupAssignerEnabler AlwaysDisabled =
            new SimpleGroupAssignerEnabler(GroupAssignerEnableState.Disabled);

        /// <summary>
        /// Set once by the constructor and never changed afterwards.
        /// </summary>
        private GroupAssignerEnableState state;

        /// <summary>
        /// Constructs a group assignment enabler with a fixed value
        /// </summary>
        /// <param name="enableState"></param>
        public SimpleGroupAssignerEnabler(GroupAssignerEnableState enableState)
        {
            // The shared AlwaysEnabled and AlwaysDisabled instances rely on this value being
            // fixed, since they are handed to many assigners at once.
            EnableState = enableState;
        }

        /// <summary>
        /// Gets whether group assignment is enabled
        /// </summary>
        public GroupAssignerEnableState EnableState
        {
            get { return state; }
            private set { state = value; }
        }

        /// <summary>
        /// Event that is fired whenever EnableStateChanged changes
        /// </summary>
        public event EventHandler EnableStateChanged
        {
            // The state never changes after construction, so there is nothing to raise;
            // subscriptions are accepted and dropped, and no handler is kept alive by this
            // instance.
            add { }
            remove { }
        }
    }
}
