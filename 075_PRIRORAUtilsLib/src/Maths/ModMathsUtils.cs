using System;

namespace PRIRORA.UtilsLib.Maths
{
    public static class ModMathsUtils
    {
        /// <summary>The remainder of value / modulus, moved into 0..modulus (for a positive modulus):
        /// -30 mod 360 gives 330, where the % operator gives -30. A zero modulus gives NaN.</summary>
        public static double PositiveMod(double value, double modulus)
        {
            double remainder = value % modulus;
            return (remainder < 0) ? remainder + Math.Abs(modulus) : remainder;
        }
    }
}
