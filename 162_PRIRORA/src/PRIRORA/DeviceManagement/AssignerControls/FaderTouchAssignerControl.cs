/*
 * Reports fader touch as switch events, sending Press for a positive state and Release otherwise,
 * without the PrePress that the encoder touch and backstop controls send. On a tile disconnect it
 * sends Release only if the last state seen was a touch.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FaderTouchAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private bool _activeState; // true if the last action was touch on

        public FaderTouchAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput faderTouch) : base(name, regularity, regular, index, faderTouch) { }

        public override void Prepare(PrepareEventArgs e)
        {
            //do nothing
        }

        public override void HandleEvent(int state)
        {
            if (state > 0)
            {
                _activeState = true;
                this.Send(SwitchValueEventArgs.Press);
            }
            else
            {
                _activeState = false;
                this.Send(SwitchValueEventArgs.Release);
            }
        }

        public override void Display(ValueEventArgs e) {}
// nothing to display - no LEDs
        public void HandleTileDisconnect()
        {
            // _activeState is changed only by HandleEvent, so it holds the last state the tile
            // reported.
            if (_activeState) //currently in an active / on state
            {
                this.Send(SwitchValueEventArgs.Release);
            }
        }
    }
}
