namespace DanteFacade.ConMon
{
    /// <summary>
    /// One channel's level from a metering message: decibels relative to full scale, and whether
    /// the channel overloaded.
    /// </summary>
    public class MeterValue
    {
        private readonly float m_valueDecibels;
        private readonly bool m_overloadFlag;

        public MeterValue(float valueDecibels, bool overloadFlag)
        {
            m_valueDecibels = valueDecibels;
            m_overloadFlag = overloadFlag;
        }

        public float ValueDecibels { get { return m_valueDecibels; } }

        public bool OverloadFlag { get { return m_overloadFlag; } }
    }
}
