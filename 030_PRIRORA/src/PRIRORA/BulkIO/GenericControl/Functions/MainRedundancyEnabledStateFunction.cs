/*
 * Main port's redundancy-enabled-state function. After the base class applies a value to hardware,
 * it raises UpdatedHardware, which a linked backup function uses to copy the new value.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public sealed class MainRedundancyEnabledStateFunction : RedundancyEnabledStateFunction
    {
        public MainRedundancyEnabledStateFunction(FunctionId functionId, IHasConfigurableHardwareRedundancy redundantComponent)
            : base(functionId, redundantComponent)
        {
        }
    
        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            RaiseUpdatedHardware();
        }

        public event EventHandler UpdatedHardware;

        private void RaiseUpdatedHardware()
        {
            // Copies the delegate to a local so that it cannot become null between the check and
            // the call.
            EventHandler handler = UpdatedHardware;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        } 
    }
}
