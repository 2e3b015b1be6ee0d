using System;
using System.Linq;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// A Bool Generic Function with Led,
    /// by default the function is set to false.
    /// </summary>
    public class SwitchBoolGenericFunction : BoolGenericFunction
    {
        /// <summary>
        /// Enumeration of available Generic Storage types for Bool Generic Functions
        /// </summary>
        public enum SwitchBoolStorageClass
        {
            /// <summary>
            /// Basic Show file storage, no override from specialisations
            /// </summary>
            ShowfileStorage,
            /// <summary>
            /// Basic Show file storage for clr only, no rec override from specialisations
            /// </summary>
            ClearOnlyShowfileStorage,
            /// <summary>
            /// Console only show file storage (no PCX)
            /// </summary>
            ConsoleStorage,
            /// <summary>
            /// Boo function will not be stored in snapshots
            /// </summary>
            NoStorage
        };

        /// <summary>
        /// Enumeration of available Grouping types for Bool Generic Functions
        /// </summary>
        public enum SwitchBoolGroupingClass
        {
            /// <summary>
            /// Relative grouping, no lockout
            /// </summary>
            RelativeGrouping,
            /// <summary>
            /// Link to grouping, usually an input to a mask
            /// </summary>
            LinkToGrouping,
            /// <summary>
            /// No grouping - fairly self explanatory
            /// </summary>
            NoGrouping
        };

        /// <summary>
        /// Constructs a new bool switch generic function
        /// </summary>
        /// <param name="functionName">The name to be used by NetLinx to map the function at run time</param>
        /// <param name="regularity">The regularity (typically Master/Auxilliary - but see AssignerRegularity for full set)</param>
        /// <param name="regular">The number within the regularity. Routed Masters for Masters and Auxs, 0 for Global.</param>
        /// <param name="index">The index within the regularity group at butler and/or netIO.</param>
        /// <param name="legends">The legends sent to Naos6000, consoles etc. to interpret/display the current state of the function.</param>
        /// <param name="initValue">Switch bool generic functions are BoolValueEventArgs, this flag will initially set false or true.</param>
        /// <param name="storageClass">Which storage class to put into use, defaulted to no storage.</param>
        /// <param name="projectItemType">Type of item to build snapshot storage for - defaulted to miscellaneous</param>
        /// <param name="groupingClass">Which grouping class to put into use, defaulted to NoGrouping.</param>
        public SwitchBoolGenericFunction(string functionName, AssignerRegularity regularity, int regular, int index,
          string[] legends, bool initValue = false, SwitchBoolStorageClass storageClass = SwitchBoolStorageClass.NoStorage, GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
          SwitchBoolGroupingClass groupingClass = SwitchBoolGroupingClass.NoGrouping)
          : this(functionName, regularity, regular, index, legends, BoolValueEventArgs.GetBoolValueEventArgs(initValue), storageClass, projectItemType, groupingClass)
        {
        }

        /// <summary>
        /// Constructs a new bool switch generic function
        /// </summary>
        /// <param name="functionName">The name to be used by NetLinx to map the function at run time</param>
        /// <param name="regularity">The regularity (typically Master/Auxilliary - but see AssignerRegularity for full set)</param>
        /// <param name="regular">The number within the regularity. Routed Masters for Masters and Auxs, 0 for Global.</param>
        /// <param name="index">The index within the regularity group at butler and/or netIO.</param>
        /// <param name="legends">The legends sent to Naos6000, consoles etc. to interpret/display the current state of the function.</param>
        /// <param name="initValue">Switch bool generic functions are BoolValueEventArgs, this flag will initially set false or true.</param>
        /// <param name="storageClass">Which storage class to put into use, defaulted to no storage.</param>
        /// <param name="projectItemType">Type of item to build snapshot storage for - defaulted to miscellaneous</param>
        /// <param name="groupingClass">Which grouping class to put into use, defaulted to NoGrouping.</param>
        public SwitchBoolGenericFunction(string functionName, AssignerRegularity regularity, int regular,
          int index, string[] legends, BoolValueEventArgs initValue, SwitchBoolStorageClass storageClass = SwitchBoolStorageClass.NoStorage, GenericStorageProjectItemType projectItemType = GenericStorageProjectItemType.Misc,
          SwitchBoolGroupingClass groupingClass = SwitchBoolGroupingClass.NoGrouping)
          : base(initValue, false)
        {
            // The assigner, storage and grouping are all built from the same instance. Storage and
            // grouping come from the enum choices; with the defaults, the switch is neither stored
            // in snapshots nor grouped.
            SetFunctions(new SwitchGenericAssignerFunction(functionName, regularity, regular, index, legends, this), BuildStorage(storageClass, this, projectItemType), BuildGrouping(groupingClass, this));
        }

        /// <summary>
        /// One trace source is shared by every instance. It is only used to report enum values that
        /// neither builder recognises.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SwitchBoolGenericFunction");

        /// <summary>
        /// This maps the storage enum onto a concrete storage. Only the two showfile kinds use
        /// projectItemType; console storage and no storage ignore it.
        /// </summary>
        private static GenericStorage BuildStorage(SwitchBoolStorageClass storageClass, BoolGenericFunction function, GenericStorageProjectItemType projectItemType)
        {
            GenericStorage storage;
            switch (storageClass)
            {
            case SwitchBoolStorageClass.ShowfileStorage:
                storage = new ShowfileStorageGenericStorage(function, projectItemType);
                break;
            case SwitchBoolStorageClass.ClearOnlyShowfileStorage:
                storage = new ClearOnlyShowfileStorageGenericStorage(function, projectItemType);
                break;
            case SwitchBoolStorageClass.ConsoleStorage:
                storage = new ConsoleStorageGenericStorage(function);
                break;
            case SwitchBoolStorageClass.NoStorage:
                storage = new NoGenericStorage(function);
                break;
            // An out-of-range enum value, such as one cast from an int, is logged as an error and
            // falls back to no storage instead of throwing. The function is still built, but it
            // will not be stored.
            default:
                Trace.TraceEvent(TraceEventType.Error, 0, "Cannot create storage of type {0} for {1}", storageClass, function);
                storage = new NoGenericStorage(function);
                break;
            }
            return storage;
        }

        /// <summary>
        /// This maps the grouping enum onto a concrete grouping. Relative grouping is the
        /// bool-specific kind; link-to grouping is a master-slave kind that is not tied to bool.
        /// </summary>
        private static GenericGrouping BuildGrouping(SwitchBoolGroupingClass groupingClass, BoolGenericFunction function)
        {
            GenericGrouping grouping;
            switch (groupingClass)
            {
            case SwitchBoolGroupingClass.RelativeGrouping:
                grouping = new BoolRelativeMasterSlaveGenericGrouping(function);
                break;
            case SwitchBoolGroupingClass.LinkToGrouping:
                grouping = new LinkToMasterSlaveGenericGrouping(function);
                break;
            case SwitchBoolGroupingClass.NoGrouping:
                grouping = new NoGenericGrouping(function);
                break;
            // An unknown grouping value is logged and falls back to no grouping, so construction
            // never fails on a bad enum.
            default:
                Trace.TraceEvent(TraceEventType.Error, 0, "Cannot create grouping of type {0} for {1}", groupingClass, function);
                grouping = new NoGenericGrouping(function);
                break;
            }
            return grouping;
        }

        /// <summary>
        /// Updates the hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
