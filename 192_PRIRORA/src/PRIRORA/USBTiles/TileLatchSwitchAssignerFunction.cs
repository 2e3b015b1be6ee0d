 /*
  * An assigner function driven directly by a physical switch. The constructor registers it as the
  * handler of the tile input, when an input is given. HandleEvent turns each input state into an
  * LED on or off value and sends it to the displays.
  */
 using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
    public class TileLatchSwitchAssignerFunction : AssignerFunction, IHandlesTileInput
    {
        protected readonly TileInput m_tileInput;

        public TileLatchSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TileInput switchInput, DisplayAs displayAs = DisplayAs.Latch)
            : base(name, regularity, regular, index, displayAs, null, InputValidity.InputRequired, OutputValidity.OutputDisabled, DisplayUnits.Text, LedColourType.StandardLed, isAButtonInput: true)
        {
            m_tileInput = switchInput;
            m_tileInput?.SetTileInputHandler(this);
        }

        protected override void Input(ValueEventArgs e)
        {
            // Values arriving from controls assert and are otherwise ignored.
            PriroraAssert.Assert(false, "TileLatchSwitchAssignerFunction should not receive input from controls.");
        }

        public void HandleEvent(int state)
        {
            // Any positive state is On; zero or a negative state is Off.
            var ledEvent = state > 0 ? LedValueEventArgs.On : LedValueEventArgs.Off;
            SendToDisplays(ledEvent);
        }
    }
}
