/*
 * Makes a set of device parameters read-only while an auto-pad switch parameter's previewed value
 * is true, and releases them when it becomes false. The constructor subscribes only when there are
 * dependent parameters. Unlike the audition handler, releasing does not suspend state ownership.
 * Dispose detaches the handler and clears the field.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{

    public sealed class AutoPadReadOnlyHandler : HardwareObject
    {

        /// <summary>
        /// Not readonly, because Dispose sets it to null.
        /// </summary>
        private SwitchDeviceParameter autoPadParameter;
        private readonly DeviceParameter[] autoPadDisabledParameters;


        public AutoPadReadOnlyHandler(SwitchDeviceParameter autoPadParameter,
            DeviceParameter[] autoPadDisabledParameters)
        {
            PriroraAssert.Assert(autoPadParameter != null);

            this.autoPadParameter = autoPadParameter;
            this.autoPadDisabledParameters = autoPadDisabledParameters;
            // An empty array means no subscription. A null array would throw on Length.
            if (this.autoPadDisabledParameters.Length == 0)
                return;
            this.autoPadParameter.PreviewValueUpdated +=
                new EventHandler<ParameterValueUpdatedPreviewEventArgs<bool>>(this.OnAutoPadPreviewValueUpdated);
        }


        private void UpdateReadOnlyState(bool isReadOnly)
        {
            // Read-only state is tied to the auto-pad parameter as its source, with the same call
            // for both locking and release.
            foreach (DeviceParameter parameter in this.autoPadDisabledParameters)
                parameter.UpdateReadOnly(this.autoPadParameter, isReadOnly, true);
        }


        private void OnAutoPadPreviewValueUpdated(object sender, ParameterValueEventArgs<bool> e)
        {
            this.UpdateReadOnlyState(e.Value);
        }
        

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Taking a local and checking it for null means a second Dispose, after the
                    // field was cleared, skips the unsubscribe.
                    SwitchDeviceParameter parameter = this.autoPadParameter;
                    if (parameter != null)
                        parameter.PreviewValueUpdated -=
                            new EventHandler<ParameterValueUpdatedPreviewEventArgs<bool>>(this.OnAutoPadPreviewValueUpdated);
                    this.autoPadParameter = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
    }
}
