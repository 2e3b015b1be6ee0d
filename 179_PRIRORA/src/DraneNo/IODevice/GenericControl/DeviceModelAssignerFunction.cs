using System;
using System.Net.NetworkInformation;

using DanteFacade.ConMon;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// The part of a dante device control page that displays the model name of the device.
    /// </summary>
    internal sealed class DeviceModelAssignerFunction : DeviceManufacturerVersionsAssignerFunction
    {

        /// <summary>
        /// Constructs a new DeviceModelAssignerFunction instance.
        /// </summary>
        /// <param name="functionId">
        /// The new function's <see cref="GenericFunction.FunctionId"/>.
        /// </param>
        public DeviceModelAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.String, defaultValue)
        {
        }

        /// <summary>
        /// Shared default text for the base constructor: an empty string until a model name is
        /// known.
        /// </summary>
        private static readonly TextValueEventArgs defaultValue = new TextValueEventArgs(string.Empty);


        #region Overrideds

        /// <see cref="GenericFunctionTemplate.RefreshDisplays"/>
        protected override void RefreshDisplays()
        {
            string modelName = GetModelName();
            // A null model name sends nothing, leaving the last shown text in place.
            if (modelName == null)
            {

                return;
            }
            SendToDisplays(new TextValueEventArgs(modelName));
        }

        private string GetModelName()
        {
            // The selector takes the model name from the status object the base class helper
            // supplies.
            return PublishImageAndDeleteImage(status => status.ModelName);
        }
        #endregion

        #region Nested Types

        /// <summary>
        /// Factory passes that is responsible for building and connecting the appropriate components.
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent //NO_BUILD Code used by task system.
        {

            /// <see cref="IBuildsDeviceControlComponent.Build"/>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity previousInstanceId, int length)
            {
                // Builds the component under the "DeviceModel" function name.
                return new DeviceModelAssignerFunction(new FunctionId("DeviceModel", previousInstanceId, length));
            }
        }
        #endregion
    }
}
