using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    /// <summary>
    /// Assigner control for mono led words - ie. words with one led per bit.
    /// This class supports a resource with an integer value to assign where
    /// each bit corresponds to a mono led.
    /// </summary>
    public class MonoLedWordAssignerControl : AssignerControl
    {
        private readonly MonoLedWord m_monoLedWord;

        public MonoLedWordAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            MonoLedWord monoLedWord) : base(name, regularity, regular, index)
        {
            m_monoLedWord = monoLedWord;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            // Nothing to do.
        }

        public override void Display(ValueEventArgs e)
        {
            // Only integer values set the word; any other value leaves the LEDs as they were.
            var intVal = e as IntValueEventArgs;
            if (intVal == null)
            {
                // Nothing to do
                return;
            }
            
            // The cast keeps only the low 16 bits, so only sixteen LEDs can be driven and higher
            // bits are dropped.
            m_monoLedWord.Word = (ushort)intVal.IntValue;
        }
    }
}
