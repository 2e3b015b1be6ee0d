using System;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// The part of a control page that displays the manufacturer of a given device.
    /// </summary>
    internal sealed class DeviceManufacturerAssignerFunction : DeviceManufacturerVersionsAssignerFunction
    {

        #region Construction
        /// <summary>
        /// Constructs a new DeviceManufacturerAssignerFunction instance.
        /// </summary>
        /// <param name="functionId">
        /// The new function's <see cref="GenericFunction.FunctionId"/>.
        /// </param>
        public DeviceManufacturerAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.String, defaultValue)
        {
        }

        /// <summary>
        /// Shared default that the base constructor receives; it shows an empty string until a
        /// manufacturer is known.
        /// </summary>
        private static readonly TextValueEventArgs defaultValue = new TextValueEventArgs(string.Empty);
        #endregion

        #region Overrideds

        /// <see cref="GenericFunctionTemplate.RefreshDisplays"/>
        protected override void RefreshDisplays()
        {
            string manufacturer = GetManufacturerName();
            // When no name is available, nothing is sent and the displays keep their previous
            // text.
            if (manufacturer == null)
            {
                return;
            }

            SendToDisplays(new TextValueEventArgs(manufacturer));
        }

        private string GetManufacturerName()
        {
            // The selector takes the manufacturer name from the status object passed in by the
            // base class helper.
            return PublishImageAndDeleteImage(status => status.ManufacturerName);
        }

        #endregion

        #region Nested Types
        /// <summary>
        /// Passes to build and connect the appropriate components.
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent //NO_BUILD Code used by task system.
        {
            #region IBuildsDeviceControlComponent Members

            /// <see cref="IBuildsDeviceControlComponent.Build"/>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(
                AssignerRegularity previousInstanceId, int length)
            {
                // Builds the component under the "DeviceManufacturer" function name.
                return
                    new DeviceManufacturerAssignerFunction
                        (new FunctionId("DeviceManufacturer", previousInstanceId, length));
            }
            #endregion
        }
        #endregion
    }
}
