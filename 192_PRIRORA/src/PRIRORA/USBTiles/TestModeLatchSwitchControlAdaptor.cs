 /*
  * Turns LED status values into switch on/off events for a tile test function. The constructor
  * creates an internal event control with an ".Internal" suffix and assigns it to the test
  * function. Display converts each value and sends it through that control, and Prepare is
  * forwarded to it.
  */
 using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
    public class TestModeLatchSwitchControlAdaptor : AssignerControl
    {
        private readonly EventAssignerControl m_latchEvent;

        public TestModeLatchSwitchControlAdaptor(string name, AssignerRegularity regularity, int regular, int index,
            TileTestFunction testFunction)
            : base(name, regularity, regular, index)
        {
            m_latchEvent = new EventAssignerControl($"{name}.Internal", regularity, regular, index);
            AssignerLib.Assigner.TheAssigner.Assign(m_latchEvent, testFunction);
        }

        // Let tile test function know current switch state
        public override void Display(ValueEventArgs e)
        {
            if (!(e is LedValueEventArgs ledEvent))
            {
                // Any event other than LedValueEventArgs asserts and is dropped without sending
                // anything.
                PriroraAssert.Assert(false, "TestModeLatchSwitchControlAdaptor received invalid event args.");
                return;
            }
            // Only LedOn maps to On; every other status sends Off.
            var event2Send = ledEvent.LedStatus == LedStatus.LedOn ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
            m_latchEvent.Send(event2Send);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_latchEvent.Prepare(e);
        }
    }
}
