/*
 * Holds five double coefficients, A to E, as plain read/write properties over private fields, with
 * no checks and no derived values. The constructor calls Reset, so a new object starts in the same
 * state that Reset restores later: A to D at 0.0 and E at 1.0.
 */
using Utils;

namespace AudioEngine
{
    internal class BiquadCoefficients
    {
        private double m_a;
        private double m_b;
        private double m_c;
        private double m_d;
        private double m_e;

        public BiquadCoefficients()
        {
            Reset();
        }

        public double A
        {
            get
            {
                return m_a;
            }
            set
            {
                m_a = value;
            }
        }

        public double B
        {
            get
            {
                return m_b;
            }
            set
            {
                m_b = value;
            }
        }

        public double C
        {
            get
            {
                return m_c;
            }
            set
            {
                m_c = value;
            }
        }

        public double D
        {
            get
            {
                return m_d;
            }
            set
            {
                m_d = value;
            }
        }

        public double E
        {
            get
            {
                return m_e;
            }
            set
            {
                m_e = value;
            }
        }

        public void Reset()
        {
            A = 0.0;
            B = 0.0;
            C = 0.0;
            D = 0.0;
            // E is the only coefficient reset to a non-zero value, so a reset object never has all
            // five at zero.
            E = 1.0;
        }
    }
}
