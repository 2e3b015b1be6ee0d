/*
 * Turns a tile switch input into press and release events, and makes sure a release is sent if the
 * tile disconnects while the switch is held. HandleEvent treats any positive state as a press and
 * zero or a negative state as a release. It records the last press in a flag that disconnect
 * handling reads.
 */
using System;

using PRIRORA.NetworkTypes;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.AssignerControls;

namespace PRIRORA.USBTiles
{
    public class TileSwitchAssignerControl : TileInputAssignerControl, IHandlesTileDisconnect
    {
        private Boolean _lastSwitchPress = false;

        public TileSwitchAssignerControl(
            String name,
            AssignerRegularity regularity,
            Int32 regular,
            Int32 index,
            TileInput encoderSwitch)
            : base(name, regularity, regular, index, encoderSwitch)
        {
        }

        #region IAssignerControl Members

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void HandleEvent(Int32 state)
        {
            if (state > 0)
            {
                // The flag is set before the press is sent, and cleared only after the release is
                // sent.
                _lastSwitchPress = true;
                Send(SwitchValueEventArgs.Press);
            }
            else
            {
                // A release is sent even when no press was recorded, for example on repeated zero
                // states.
                Send(SwitchValueEventArgs.Release);
                _lastSwitchPress = false;
            }
        }

        public override void Display(ValueEventArgs e)
        {
        }

        #endregion

        protected override void ProcessDisconnection()
        {
            // A release is synthesised only if the switch was last pressed, so a switch that is up
            // at disconnect produces no event.
            if (_lastSwitchPress)
            {
                Send(SwitchValueEventArgs.Release);
                _lastSwitchPress = false;
            }
        }

        #region IHandlesTileDisconnect Members

        public void HandleTileDisconnect()
        {
            ProcessDisconnection();
        }

        #endregion
    }
}
