/*
 * Parameter factory that ignores any behaviours and builds a LogicalOrDeviceParameter for the
 * given context. Only this assembly can construct it.
 */
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;


namespace PRIRORA.DraneNo.IODevice.Construction
{
    public sealed class LogicalOrParameterFactory : ParameterFactory
    {
        internal LogicalOrParameterFactory()
        {
        }
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            return(new LogicalOrDeviceParameter(context));
        }
    }
}
