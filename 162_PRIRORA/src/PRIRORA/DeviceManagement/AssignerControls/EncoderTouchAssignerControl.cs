/*
 * Turns an encoder's touch input into switch events and passes each touch change on to the paired
 * position control. A positive state sends PrePress then Press and marks the touch active. Any
 * other state sends Release and clears it. ProcessDisconnection, reached through
 * HandleTileDisconnect, sends a Release only while a touch is active, so a held touch still gets
 * its Release when the tile goes away.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class EncoderTouchAssignerControl : TileInputAssignerControl,IHandlesTileDisconnect
    {
        private readonly EncoderPositionAssignerControl _positionAssignerControl;
        private bool _activeState; // true if the last action was touch on

        public EncoderTouchAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput encoderTouch, EncoderPositionAssignerControl postionAssignerControl) : base(name, regularity, regular, index, encoderTouch)
        {
            _positionAssignerControl = postionAssignerControl;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            //do nothing
        }

        public override void HandleEvent(int state)
        {
            // Zero and negative states are both treated as a release.
            if (state > 0)
            {
                this.Send(SwitchValueEventArgs.PrePress); //leading edge
                this.Send(SwitchValueEventArgs.Press); //allow Press action
                _activeState = true;
                _positionAssignerControl.HandleTouchEvent(true);
            }
            else
            {
                this.Send(SwitchValueEventArgs.Release);
                _activeState = false;
                _positionAssignerControl.HandleTouchEvent(false);
            }
        }

        public override void Display(ValueEventArgs e)
// nothing to display - no LEDs
        { }

        protected override void ProcessDisconnection()
        {
            // Checking the flag keeps a disconnect that follows a normal release from sending a
            // second Release.
            if (_activeState) //currently in an active / on state
            {
                this.Send(SwitchValueEventArgs.Release);
                _activeState = false;
            }
        }

        public void HandleTileDisconnect()
        {
            ProcessDisconnection();
        }
    }
}
