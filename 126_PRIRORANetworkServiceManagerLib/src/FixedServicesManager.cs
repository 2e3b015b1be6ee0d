using System.Configuration;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// Ports that a program's services must always use, from the program's settings: the key
    /// "FixedPort.{component name}.{service type name}" holds the port.
    /// </summary>
    public class FixedServicesManager
    {
        /// <summary>The fixed port of that component's service, or 0 when it has none.</summary>
        public int GetFixedPort(string networkComponentName, string serviceTypeName)
        {
            string value = ConfigurationManager.AppSettings["FixedPort." + networkComponentName + "." + serviceTypeName];
            return int.TryParse(value, out int port) ? port : 0;
        }
    }
}
