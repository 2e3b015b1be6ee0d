namespace PRIRORA.GenericFunctionLib {
    using NetworkTypes;


    // For controls that have a group behaviour.
    // Converts between the display value and the ungrouped value of its GenericFunction
    // and applies the grouping when a new ungrouped value is set.
    public abstract class GenericGrouping
    {
        private readonly GenericFunction genericFunction;

        public GenericFunction GenericFunction
        {
            get
            {
                return this.genericFunction;
            }
        }

        // Use the group modifiers to get an ungrouped value from the new group value
        public abstract ValueEventArgs FindUngroupedVal( ValueEventArgs desiredDisplayVal, bool respectLockout = true );

        // Apply the grouping after a new ungrouped value has been set
        public abstract void ProcessGrouping( ValueEventArgs ungroupedVal );

        public abstract ValueEventArgs ApplyUndisplayedVcaGrouping( ValueEventArgs displayVal );

        // Override to list any additional GenericFunctions that are affected by the SetValue of this GenericGrouping
        public virtual GenericFunction[] AdditionalFunctionsForSetValue( out bool setSelf )
        {
            // Default is to set only this function, with no extra functions.
            setSelf = true;

            return null;
        }


        protected GenericGrouping( GenericFunction genericFunction )
        {
            this.genericFunction = genericFunction;
        }

        internal virtual bool CanBeReplaced()
        {
            return true;
        }

        internal virtual void ReplacePrevious( GenericGrouping  previousGenericGrouping )
        {
        }
    }
}
