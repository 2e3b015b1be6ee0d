/*
 * Mutable holder for the host and name passed to ParameterFactory.Build; both start null and must
 * be set through the properties.
 */
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.IODevice.Control
{
    public class ParameterContext
    {
        private IHostsDeviceParameters host;
        private string name;

        public ParameterContext()
        {
        }

        public IHostsDeviceParameters Host
        {
            get { return host; }
            set { host = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
