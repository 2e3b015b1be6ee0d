/*
 * Drives one tile LED from assigner events. It builds an LedAssignerOutputHandler for the LED with
 * the given flags, which default to none, and hands every Prepare and Display call straight to
 * that handler.
 */
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class LedAssignerControl : AssignerControl
    {
        private readonly LedAssignerOutputHandler _ledOutputHandler;

        public LedAssignerControl(string name, AssignerRegularity regularity, int regular, int index, TileLed tileLed, LedAssignerOutputHandler.Flags flags = LedAssignerOutputHandler.Flags.None) : base(name, regularity, regular, index)
        {
            _ledOutputHandler = new LedAssignerOutputHandler(tileLed, flags);
        }

        public override void Prepare(PrepareEventArgs e)
        {
            _ledOutputHandler.HandlePrepare(e);
        }

        public override void Display(ValueEventArgs e)
        {
            _ledOutputHandler.HandleDisplay(e);
        }
    }
}
