using PRIRORA.IODevice.Control;

namespace PRIRORA.IODevice.Parameter
{
    /// <summary>
    /// Extensions used to manipulate devices and their parameter hosts in common ways
    /// </summary>
    public static class DeviceParameterHostExtensions
    {
        /// <summary>
        /// Build the device parameter name from the raw parameter name
        /// and the specified host
        /// </summary>
        /// <param name="host">The host we are talking to</param>
        /// <param name="parameterName">The basic name of the parameter</param>
        /// <returns>The formatted name that will be used in the control protocol to select the parameter</returns>
        public static string BuildDeviceParameterName(this IHostsDeviceParameters host, string parameterName)
        {
            // Either affix is added as is; a null affix adds nothing under string concatenation.
            return host.ParameterNamePrefix + parameterName + host.ParameterNameSuffix;
        }

        /// <summary>
        /// Build the parameter context need to views the named parameter on the given host
        /// </summary>
        /// <param name="host">The parameters host</param>
        /// <param name="parameterName">The base name of the parameter on the host</param>
        /// <returns> A parameter context that will view the named parameter on the host</returns>
        public static ParameterContext BuildDeviceParameterContext(this IHostsDeviceParameters host, string parameterName)
        {
            // The context keeps the host along with the composed name, so the name is resolved on
            // that host only.
            return new ParameterContext() { Name = host.BuildDeviceParameterName(parameterName), Host = host };
        }

    }
}
