namespace PRIRORA.NetworkTypes.Constants
{
    public static class RealValueConstants
    {
        /// <summary>Beyond this magnitude a real value stands for infinity (it travels as ±1e12).</summary>
        public const double PseudoInfinity = 1e11;

        /// <summary>Above +1e11 gives +infinity, below -1e11 gives -infinity; others come back unchanged.</summary>
        public static double MapPseudoInfinityToInfinity(double value)
        {
            if (value > PseudoInfinity)
                return double.PositiveInfinity;
            if (value < -PseudoInfinity)
                return double.NegativeInfinity;
            return value;
        }
    }
}
