/*
 * Makes a set of device parameters read-only while a boolean audition parameter's previewed value
 * is true, and releases them when it becomes false. The constructor subscribes to preview updates,
 * and Dispose removes that subscription.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{

    public sealed class AuditionAutoReadOnlyHandler : HardwareObject
    {

        private readonly BoolDeviceParameter<bool> auditionParameter;
        private readonly DeviceParameter[] auditionDisabledParameters;


        public AuditionAutoReadOnlyHandler(BoolDeviceParameter<bool> auditionParameter,
            DeviceParameter[] auditionDisabledParameters)
        {
            PriroraAssert.Assert(auditionParameter != null);

            this.auditionParameter = auditionParameter;
            this.auditionDisabledParameters = auditionDisabledParameters;
            // With no dependent parameters no handler is attached. A null array would throw here
            // on Length.
            if (this.auditionDisabledParameters.Length == 0)
                return;
            this.auditionParameter.PreviewValueUpdated +=
                new EventHandler<ParameterValueUpdatedPreviewEventArgs<bool>>(this.OnAuditionPreviewValueUpdated);
        }


        private void UpdateReadOnlyState(bool isReadOnly)
        {
            foreach (DeviceParameter parameter in this.auditionDisabledParameters)
            {
                // The audition parameter is passed as the source of the read-only state.
                parameter.UpdateReadOnly(this.auditionParameter, isReadOnly, true);
                // Only on release does each parameter also suspend state ownership for one update.
                // When locking, this step is skipped.
                if (!isReadOnly)
                    parameter.SuspendStateOwnershipForOneUpdate();
            }
        }


        private void OnAuditionPreviewValueUpdated(object sender, ParameterValueEventArgs<bool> e)
        {
            this.UpdateReadOnlyState(e.Value);
        }
        

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The handler is detached only on explicit disposal, and base disposal runs even
                // if detaching throws.
                if (disposing)
                    this.auditionParameter.PreviewValueUpdated -=
                        new EventHandler<ParameterValueUpdatedPreviewEventArgs<bool>>(this.OnAuditionPreviewValueUpdated);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

    }
}
