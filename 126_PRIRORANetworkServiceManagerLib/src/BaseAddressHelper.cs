using System.Collections.Generic;

namespace PRIRORA.NetworkServiceManagerLib
{
    public static class BaseAddressHelper
    {
        /// <summary>The addresses in brackets, comma separated, for one line of a service listing.</summary>
        public static string BaseAddressesAsString(IEnumerable<string> baseAddresses)
        {
            return "[" + string.Join(", ", baseAddresses) + "]";
        }
    }
}
