/*
 * Builds a SwitchWithMomentaryDeviceParameter whose switch value argument comes from a
 * BoolValueAttribute among the behaviours.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Linq;

    using WelveZo;
    using WelveZo.Device;

    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Parameter;

    using DraneNo.IODevice.Control;
    using DraneNo.IODevice.Snapshotting;

    public sealed class SwitchWithMomentaryParameterFactory : ParameterFactory
    {
        // Constructors
        internal SwitchWithMomentaryParameterFactory() { }

        // Methods
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var boolValueAttribute = behaviours.OfType<BoolValueAttribute>().FirstOrDefault();
            // With no BoolValueAttribute the value passed is false; with several, only the first
            // one in the behaviours array counts.
            var switchValue = false;
            if (boolValueAttribute != null)
                switchValue = boolValueAttribute.Value;

            return new SwitchWithMomentaryDeviceParameter(context, switchValue);
        }
    }
}
