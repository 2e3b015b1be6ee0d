/*
 * Holds an immutable snapshot of a browsed device's name, device ID, model ID and manufacturer ID.
 * FromBrowsedDevice builds one from a browsing result and returns null when the name or device ID
 * is missing. None is a shared sentinel whose fields are all null.
 */
using System.Text;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{

    public class BrowsedDeviceProperties
    {

        /// <summary>
        /// Created through the private constructor, which skips the non-null asserts, so every
        /// property of None is null.
        /// </summary>
        public static readonly BrowsedDeviceProperties None = new BrowsedDeviceProperties();
        private readonly string name;
        private readonly DanteFacade.DeviceId deviceId;
        private readonly DanteFacade.Id64 modelId;
        private readonly string manufacturerId;


        private BrowsedDeviceProperties()
        {
        }


        public BrowsedDeviceProperties(string name, DanteFacade.DeviceId deviceId, DanteFacade.Id64 modelId,
            string manufacturerId)
        {
            PriroraAssert.Assert(name != null, "name != null");
            PriroraAssert.Assert(deviceId != null, "deviceId != null");
            this.name = name;
            this.deviceId = deviceId;
            this.modelId = modelId;
            this.manufacturerId = manufacturerId;
        }


        /// <summary>
        /// Returns null rather than None when the name or device ID is missing, so callers must
        /// check for null.
        /// </summary>
        internal static BrowsedDeviceProperties FromBrowsedDevice(DanteFacade.Browsing.Device device)
        {
            string deviceName = device.Name;
            if (deviceName == null)
                return null;
            // Uses SafelyGetDeviceId, and a null result makes the whole snapshot unavailable.
            DanteFacade.DeviceId browsedDeviceId = device.SafelyGetDeviceId();
            if (browsedDeviceId == null)
                return null;
            return new BrowsedDeviceProperties(deviceName, browsedDeviceId, device.ModelId, device.ManufacturerIdCharsAsString);
        }


        public string Name
        {
            get { return this.name; }
        }


        public DanteFacade.DeviceId DeviceId
        {
            get { return this.deviceId; }
        }


        public DanteFacade.Id64 ModelId
        {
            get { return this.modelId; }
        }


        public string ManufacturerId
        {
            get { return this.manufacturerId; }
        }


        public override string ToString()
        {
            // Compares against the sentinel instance and prints "None" instead of empty fields.
            if (this == None)
                return "None";
            // Name and device ID are joined with spaces. The manufacturer ID is not included.
            StringBuilder builder = new StringBuilder().Append(this.Name).Append(" ").Append((object) this.DeviceId).Append(" ");
            // When ModelId is null a placeholder is printed, giving for example "Stagebox 1234 <no
            // model ID>".
            object model = this.ModelId;
            if (model == null)
                model = "<no model ID>";
            return builder.Append(model).ToString();
        }
    }
}
