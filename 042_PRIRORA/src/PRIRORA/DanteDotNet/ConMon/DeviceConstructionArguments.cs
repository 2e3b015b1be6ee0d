/*
 * Holds the name, client and optional context that a device is built from. The constructor asserts
 * a non-empty name and a non-null client, while the context may be null.
 */
using PRIRORA.UtilsLib;


namespace PRIRORA.DanteDotNet.ConMon
{
    public class DeviceConstructionArguments
    {
        public DeviceConstructionArguments(string initialDeviceName, Client conMonClient, object deviceContext = null)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(initialDeviceName));
            PriroraAssert.Assert(conMonClient != null);
            InitialDeviceName = initialDeviceName;
            ConMonClient = conMonClient;
            DeviceContext = deviceContext;
        }

        public string InitialDeviceName { get; }

        /// <summary>
        /// The ConMon client the device belongs to.
        /// </summary>
        public Client ConMonClient { get; private set; }

        public object DeviceContext { get; private set; }

        public override string ToString()
        {
            // When no context was given, the null-coalescing operator makes the output show "no
            // context".
            return string.Format("DeviceConstructionArguments[\"{0}\"][{1}]", InitialDeviceName, DeviceContext ?? "no context");
        }
    }
}
