using PRIRORA.GraphicsAssignerLib;

using PRIRORA.GenericFunctionLib;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Functions
{
    /// <summary>
    /// A group of boolean switches that cancel each other, so at most one is on.
    /// </summary>
    public class NamedSwitchSelectionGroup
    {
        /// <summary>
        /// Class that extends <see cref="IntercancellingBoolGenericFunction"/>
        /// and implements a standard display for the GenericFunctions.
        /// </summary>
        private class NamedSwitchFunction : IntercancellingBoolGenericFunction
        {
            public NamedSwitchFunction(
                string name,
                int regular,
                AssignerRegularity regularity,
                int index,
                string[] legends,
                bool initValue,
                IntercancelSet intercancelSet,
                FunctionStorageType storageType,
                LedColourType baseColour = LedColourType.Off)
                : base(intercancelSet, BoolValueEventArgs.GetBoolValueEventArgs(initValue))
            {
                GenericStorage storageMechanism;

                // Create the generic storage container.
                if (storageType == FunctionStorageType.Showfile)
                {
                    storageMechanism = new ShowfileStorageGenericStorage(this);
                }
                else // storage mechanism is FunctionStorageType.None
                {
                    storageMechanism = new NoGenericStorage(this);
                }
                                                                                                            
                SetFunctions(new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this), 
                    storageMechanism, 
                    new NoGenericGrouping(this));
                GenericAssignerFunction.SetBaseColour(baseColour, true);
            }

            /// <summary>
            /// Unimplemented function for updating hardware that
            /// relies upon the default display function.
            /// </summary>
            protected override void UpdateHardware()
            {
                // Nothing to do here at the moment.
            }
        }

        public enum FunctionStorageType
        {
            /// <summary>
            /// Don't record or playback function assigns.
            /// </summary>
            None,

            /// <summary>
            /// Record or playback the function assigns to the showfile
            /// </summary>
            Showfile,

            /// <summary>
            /// The assigns belong to each screen (026's automation screen groups); they are not recorded to the showfile.
            /// </summary>
            PerScreen,

            /// <summary>
            /// The assigns are a fixed list of functions (026's overview groups); they are not recorded to the showfile.
            /// </summary>
            ListOfFunctions,
        }

        private readonly IntercancelSet m_intercancelSet;
        private readonly bool m_allowSwitchOff;
        private readonly FunctionStorageType m_storageType;

        public NamedSwitchSelectionGroup(FunctionStorageType storageType = FunctionStorageType.Showfile, bool allowSwitchOff = true)
        {
            m_storageType = storageType;
            m_allowSwitchOff = allowSwitchOff;
            // One shared set links every function added to this group.
            m_intercancelSet = new IntercancelSet(false);
        }

        public void AddSelectionFunction(
            string name, 
            AssignerRegularity regularity, 
            int regular,
            int index,
            string[] legends,
            bool initValue = false,
            LedColourType baseColour = LedColourType.Off)
        {
            // The discard overload lets callers ignore the created function.
            BoolGenericFunction _;
            AddSelectionFunction(name, regularity, regular, index, legends, out _, initValue, baseColour);
        }

        public void AddSelectionFunction(
            string name, 
            AssignerRegularity regularity, 
            int regular,
            int index,
            string[] legends,
            out BoolGenericFunction boolGenericFunction, 
            bool initValue = false,
            LedColourType baseColour = LedColourType.Off)
	    {
		    var boolGenFunc = new NamedSwitchFunction(
			    name,
			    regular,
			    regularity,
			    index,
			    legends,
			    initValue,
			    m_intercancelSet,
			    m_storageType,
                baseColour);

		    // A switch that starts on becomes the default only when switching off is allowed;
		    // otherwise no default is set.
		    if (m_allowSwitchOff && initValue)
		    {
			    m_intercancelSet.SetDefaultFunction(boolGenFunc);
		    }

		    boolGenericFunction = boolGenFunc;
	    }
    }
}
