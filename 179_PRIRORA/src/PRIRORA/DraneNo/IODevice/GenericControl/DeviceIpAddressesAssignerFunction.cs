using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// The basic assigner that transmits a Dante device's IP Address.
    /// </summary>
    /// <remarks>
    /// Implemented in an ASSigner (Rather than a GenericFunction) because: 1. we can use the standard assigner facilities for replacing the lists of the IP address/MAC address combinations (if that's deemed sufficient)
    /// without have to re-architect the GenericFunction end of the control to do it. 2. The same goes for affixing this to a page with a DeviceStatusAssignerFunction.
    /// </remarks>
    public sealed class DeviceIpAddressesAssignerFunction : AssignerFunction, IDeviceControlComponent
    {
        #region Construction
        /// <summary>
        /// Constructs a new DeviceIpAddressesAssignerFunction instance.
        /// </summary>
        /// <param name="functionId">
        /// The new function's <see cref="GenericFunction.FunctionId"/>.
        /// </param>
        public DeviceIpAddressesAssignerFunction([NotNull] FunctionId functionId)
            : base(
                functionId, DisplayAs.StringList, null,
                InputValidity.InputValiditySupported,
                GetOutputValidity(null),
                DisplayUnits.PlainValue, LedColourType.StandardLedColour, true)
        {
        }

        /// <summary>
        /// Provides a <see cref="OutputValidity"/> for the current state of the device.
        /// </summary>
        /// <param name="device">
        /// A device. May be null.
        /// </param>
        /// <returns>
        /// Returns the correct <see cref="OutputValidity"/> given the state of the device. 
        /// </returns>
        private static OutputValidity GetOutputValidity([CanBeNull] DanteDeviceDriver device)
        {
            // With no device attached the display is marked invalid; this is the state the
            // constructor starts in.
            if (device == null)
            {
                // Note that this is to report OutputValidity, not NheValuesValidity.
                return OutputValidity.Invalid;
            }
            // An attached device is reported valid even when offline; offline state shows through
            // empty address strings instead.
            return OutputValidity.Valid;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The device this function is currently exposing the IP Address of.
        /// </summary>
        [CanBeNull] private DanteDeviceDriver DeviceAssignerFunctionExposing;
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the IP Address currently exposed.
        /// </summary>
        /// <returns>
        /// Returns the IP Address currently exposed.
        /// </returns>
        [CanBeNull]
        private List<string> GetIpAddressesBeingExposed()
        {
            // Null when no device is attached, so displays receive a null list rather than an
            // empty one.
            return DeviceAssignerFunctionExposing?.GetIpAddressStrings();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Updates the function's <see cref="OutputValidity"/> to reflect the state of the current device.
        /// </summary>
        private void UpdateOutputValidity()
        {
            // The second argument is passed as true on every device change.
            SetOutputValidity(GetOutputValidity(DeviceAssignerFunctionExposing), true);
        }

        /// <summary>
        /// Pushes the current address list to the displays, using a null list when no device is
        /// attached.
        /// </summary>
        private void UpdateParameterValue()
        {
            SendToDisplays(new StringListValueEventArgs(GetIpAddressesBeingExposed()));
        }

        /// <summary>
        /// Handles notification of a changed attached device.
        /// </summary>
        /// <param name="sender">The attached device.</param>
        /// <param name="e"><see cref="EventArgs.Empty"/></param>
        private void DeviceNetworkConnectionsChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            // Raised when the device's network connections are added, removed or changed, so the
            // address list is rebuilt.
            UpdateParameterValue();
        }

        /// <summary>
        /// Handles notification of change in whether device is visible to the DcpNameServer 
        /// </summary>
        /// <param name="sender">The attached device.</param>
        /// <param name="e"><see cref="EventArgs.Empty"/></param>
        private void DeviceIsOnlineChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            // Online state decides whether addresses or empty strings are shown, so the list is
            // resent on each change.
            UpdateParameterValue();
        }
        #endregion

        #region Overrideds
        /// <summary>
        /// Gets or sets the device whose IP Addresses are exposed.
        /// </summary>
        public DeviceDriverBase DeviceDriver
        {
            // Returns only the Dante device actually held; a non-Dante driver that was set reads
            // back as null.
            get { return DeviceAssignerFunctionExposing; }
            set
            {
                // Setting the same device again does nothing, avoiding duplicate event
                // subscriptions.
                if (value == DeviceAssignerFunctionExposing)
                {
                    return;
                }

                if (DeviceAssignerFunctionExposing != null)
                {
                    // Unsubscribe from the old device before replacing it so it no longer drives
                    // this function's displays.
                    DeviceAssignerFunctionExposing.NetworkConnectionsChanged -= DeviceNetworkConnectionsChanged;
                    DeviceAssignerFunctionExposing.IsOnlineChanged -= DeviceIsOnlineChanged;
                }

                // A driver that is not a Dante device is stored as null and treated as no device.
                DeviceAssignerFunctionExposing = value as DanteDeviceDriver;

                if (DeviceAssignerFunctionExposing != null)
                {
                    // Subscribe only after the field holds the new device, so handlers read the
                    // device that raised the event.
                    DeviceAssignerFunctionExposing.IsOnlineChanged += DeviceIsOnlineChanged;
                    DeviceAssignerFunctionExposing.NetworkConnectionsChanged += DeviceNetworkConnectionsChanged;
                }

                // Validity is updated before the value is sent, so displays see the new validity
                // with the new list.
                UpdateOutputValidity();

                UpdateParameterValue();
            }
        }

        /// <see cref="AssignerFunction.Input"/>
        protected override void Input(ValueEventArgs e)
        {
            // for and assigner function, we cannot be asked to 'input' anything.
        }

        /// <summary>
        /// IDeviceControlComponent factory implementation for this DeviceIpAddressesAssignerFunction
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent //NO_BUILD Code used by task system.
        {
            /// <summary>
            /// Builds/Retrieves the <see cref="IDeviceControlComponent"/> with the specified instance id value.
            /// </summary>
            /// <param name="previousInstanceId">
            /// The instance id of the previously built component.
            /// </param>
            /// <param name="length">
            /// Length is the unique length of the <see cref="IDeviceControlComponent"/>.
            /// </param>
            /// <returns>
            /// Returns the <see cref="IDeviceControlComponent"/> with the specified parameters.
            /// </returns>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity previousInstanceId, int length)
            {
                // The "DeviceIpAddresses" name, instance id and length together identify this
                // component's function.
                return new DeviceIpAddressesAssignerFunction(new FunctionId("DeviceIpAddresses", previousInstanceId, length));
            }
        }
        #endregion
    }
}
