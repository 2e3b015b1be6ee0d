 /*
  * Passes backlight colour events from the assigner to the callback supplied at construction.
  * Other event types are ignored, and Prepare does nothing.
  */
 using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.USBTiles
{
    public class BacklightColourAssignerControl : AssignerControl
    {
        public delegate void SetColourFn(BacklightColour backlightColour);

        private readonly SetColourFn m_setColour;

        public BacklightColourAssignerControl(SetColourFn setColourFn, string name, AssignerRegularity regularity, int regular, int index) : base(name, regularity, regular, index)
        {
            m_setColour = setColourFn;
        }

        public override void Prepare(PrepareEventArgs e)
        {
        }

        public override void Display(ValueEventArgs e)
        {
            if (e is EnumValueEventArgs<BacklightColour> colourEvent)
            {
                // The callback is called directly for each colour event, including repeats of the
                // same colour.
                m_setColour(colourEvent.EnumValue);
            }
        }
    }
}
