/*
 * A stored boolean switch made from three parts: a switch assigner function with legends,
 * show-file storage and no grouping. Each part is given this function. The second constructor
 * takes a single legend and takes regular before regularity, and it forwards to the first.
 * Hardware updates do nothing.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class StoredSwitchFunction : BoolGenericFunction
    {
        public StoredSwitchFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
            bool initValue)
            : base(new BoolValueEventArgs(initValue), excludeFromLinking: false)
        {
            SetFunctions(
                new SwitchGenericAssignerFunction(name, regularity, regular, index, legends, this),
                new ShowfileStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// The regular and regularity parameters are in the opposite order from the first
        /// constructor, so callers must match this order.
        /// </summary>
        public StoredSwitchFunction(string name, int regular, AssignerRegularity regularity, int index, string legend,
            bool initValue)
            : this(name, regularity, regular, index, new[] { legend }, initValue)
        {
        }

        /// <summary>
        /// Left empty, so value changes never reach hardware from this class.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
