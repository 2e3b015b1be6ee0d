/*
 * Provides a software-only, real-valued knob that shows an inactivity time in seconds, with the
 * grouped range supplied by the caller and no scaled range. The platform family decides where the
 * value is persisted.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;

namespace PRIRORA.RalneRen.Hibernation
{
    public class InputTimeFunction : RealGenericFunction
    {
        public InputTimeFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            string[] legends,
            FileStorageFileId fileId,
            RealValueEventArgs initValue,
            double groupedMin,
            double groupedMax)
            : base(initValue, groupedMin, groupedMax, double.NaN, double.NaN, false)
        {
            GenericStorage genericStorage;

            if (Options.Options.IsControlRoomCoreFamily)
            {
                // Control-room builds keep the value in a memento file identified by fileId.
                genericStorage = new MementoFileStorageGenericStorage(this, fileId, FileStorageCategory.FilterSystem);
            }
            else
            {
                // Other families store the value in the showfile instead, so fileId goes unused
                // there.
                genericStorage = new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.FilterSystem);
            }

            // Legends are passed through unchanged, with no default like the one
            // BrightnessFunction uses.
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index, DisplayAs.Time, legends, this, false,
                    ScaleType.LowerBounded, double.NaN, double.NaN, 1.0, DisplayUnits.Seconds, KnobGenericAssignerFunction.LinkBehaviour.UpdateWhileDragging, false, false),
                    genericStorage,
                    new NoGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            // this is a software-only function, there is no hardware to keep updated
        }
    }
}
