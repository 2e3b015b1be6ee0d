/*
 * Reports a fader's backstop switch as switch events. A positive state sends PrePress then Press,
 * and any other state sends Release; there are no LEDs to drive and nothing to prepare.
 * _activeState follows the last state, so a tile disconnect handled by ProcessDisconnection sends
 * a Release only when the switch was last seen pressed.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class FaderBackstopAssignerControl : TileInputAssignerControl,IHandlesTileDisconnect
    {
        private bool _activeState; // true if the last action was touch on

        public FaderBackstopAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileInput backstopSwitch) : base(name, regularity, regular, index, backstopSwitch)
        { }

        public override void Prepare(PrepareEventArgs e)
        {
            //do nothing
        }

        public override void HandleEvent(int state)
        {
            if (state > 0)
            {
                _activeState = true;
                this.Send(SwitchValueEventArgs.PrePress); //leading edge
                this.Send(SwitchValueEventArgs.Press); //allow Press action               
            }
            else
            {
                // Release is sent for every non-positive state, even when the switch was not
                // pressed before.
                this.Send(SwitchValueEventArgs.Release);
                _activeState = false;
            }
        }

        public override void Display(ValueEventArgs e)
// nothing to display - no LEDs
        {}

        protected override void ProcessDisconnection()
        {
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
