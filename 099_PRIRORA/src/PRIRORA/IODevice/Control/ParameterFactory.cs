using System.ComponentModel;
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Control
{
    /// <summary>
    /// This class creates Parameters that are associated with a particular Device.
    /// These will ultimately be described to a Host via a ParameterList.
    /// To add a new sort of parameter to devices, derive from this and add a new factory
    /// into ParameterFactoryRepository Instance.RegisterParameterFactory()
    /// </summary>
    public abstract class ParameterFactory
    {
        /// <summary>
        /// Behaviours are applied after Build, so they override whatever the built parameter set.
        /// </summary>
        internal DeviceParameter Create(ParameterContext context, object[] behaviours)
        {
            return ApplyBehaviours(Build(context, behaviours), behaviours);
        }

        /// <summary>
        /// Only the first attribute of each kind counts; later duplicates are ignored.
        /// </summary>
        private static DeviceParameter ApplyBehaviours(DeviceParameter parameter, object[] behaviours)
        {
            ReadOnlyAttribute readOnly = behaviours.OfType<ReadOnlyAttribute>().FirstOrDefault();
            if (readOnly != null && readOnly.IsReadOnly)
            {
                parameter.UpdateReadOnly(readOnly, true, true);
            }

            ColourAttribute colour = behaviours.OfType<ColourAttribute>().FirstOrDefault();
            if (colour != null)
            {
                parameter.Colour = colour.LedColour;
            }

            // Any ReadOnlyAttribute, even one with IsReadOnly false, conflicts with snapshotting
            // and throws; this check runs after read-only and colour have already been applied.
            SnapshottedAttribute snapshotted = behaviours.OfType<SnapshottedAttribute>().FirstOrDefault();
            if (snapshotted != null)
            {
                if (readOnly != null)
                {
                    throw new System.InvalidOperationException(
                        "Device parameter can not be attributed as both read-only and snapshotted");
                }

                parameter.IsSnapshottable = true;
            }

            return parameter;
        }

        protected abstract DeviceParameter Build(ParameterContext context, object[] behaviours);
    }
}
