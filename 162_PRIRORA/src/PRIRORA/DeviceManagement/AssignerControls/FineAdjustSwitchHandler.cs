/*
 * Turns a tile switch state into fine mode on the wrapped ISupportsFineAdjust object: any non-zero
 * state, negative included, turns fine mode on, and zero turns it off.
 */
namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FineAdjustSwitchHandler : IHandlesTileSwitchState
    {
        private readonly ISupportsFineAdjust _fineAdjustable;

        public FineAdjustSwitchHandler(ISupportsFineAdjust fineAdjustable)
        {
            _fineAdjustable = fineAdjustable;
        }

        void IHandlesTileSwitchState.HandleSwitchState(int state)
        {
            bool fineMode = state != 0;
            _fineAdjustable.SetFineMode(fineMode);
        }
    }
}
