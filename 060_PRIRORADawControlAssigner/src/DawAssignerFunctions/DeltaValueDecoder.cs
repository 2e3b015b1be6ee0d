using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Turns the assigner's relative encoder values (DeltaValue / Denominator of a full turn) into
    /// whole DAW deltas: a full turn gives fullTurnDelta, sent in multiples of stepSize (the HUI and
    /// Mackie Control V-Pot messages carry the delta divided by 4). What does not make a whole step
    /// is kept and added to the next value, so slow turns still move the DAW.
    /// </summary>
    public class DeltaValueDecoder
    {
        private readonly int m_FullTurnDelta;
        private readonly int m_StepSize;
        private double m_Remainder;

        public DeltaValueDecoder(int fullTurnDelta, int stepSize)
        {
            m_FullTurnDelta = fullTurnDelta;
            m_StepSize = stepSize;
        }

        /// <summary>
        /// The whole steps (times the step size) that this value and the remainder kept from before
        /// make; 0 when they make less than one step.
        /// </summary>
        public int ProcessDeltaValue(DeltaValueEventArgs deltaValue)
        {
            m_Remainder += (double)deltaValue.DeltaValue * m_FullTurnDelta / deltaValue.Denominator;
            // Truncated towards zero, so the remainder keeps the sign of the turn.
            int delta = (int)(m_Remainder / m_StepSize) * m_StepSize;
            m_Remainder -= delta;
            return delta;
        }
    }
}
