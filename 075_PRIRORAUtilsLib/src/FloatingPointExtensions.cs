using System;
using System.Runtime.InteropServices;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides extensions to the .NET floating point primitive types.
    /// </summary>
    public static class FloatingPointExtensions
    {
        /// <summary>
        /// Overlays a double and a long on the same 8 bytes to read the raw IEEE 754 bits without
        /// numeric conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DoubleLongUnion
        {
            [FieldOffset(0)] public double Double;

            [FieldOffset(0)] public readonly long Long;
        }

        /// <summary>
        ///     Allows state-checked calculations on floating point (Double) numbers, as they are never exactly equal due to their
        ///     nature.
        /// </summary>
        /// <param name="a">The first number.</param>
        /// <param name="b">The second number.</param>
        /// <param name="precision">The precision at which to assume the two numbers are equal.</param>
        /// <returns>Whether the two numbers are approximately equal to the defined precision.</returns>
        public static bool ApproximatelyEquals(this double a, double b, double precision = 1e-5)
        {
            // Absolute, inclusive tolerance: 1.0 and 1.000005 are equal at the default 1e-5. Any
            // NaN gives false.
            return (Math.Abs(a - b) <= precision);
        }

        /// <summary>
        ///     Allows state-checked calculations on floating point (Single) numbers, as they are never exactly equal due to their
        ///     nature.
        /// </summary>
        /// <param name="a">The first number.</param>
        /// <param name="b">The second number.</param>
        /// <param name="precision">The precision at which to assume the two numbers are equal.</param>
        /// <returns>Whether the two numbers are approximately equal to the defined precision.</returns>
        public static bool ApproximatelyEquals(this float a, float b, float precision = 1e-5f)
        {
            return (Math.Abs(a - b) <= precision);
        }

        //http://stackoverflow.com/questions/3728390/comparing-double-floating-point-values-for-scalability-together-with-float-comp
        /// <summary>
        ///     Allows state-checked calculations on floating point (Single) numbers, as they are never exactly equal due to their
        ///     nature.
        /// </summary>
        /// <param name="left">The first number.</param>
        /// <param name="right">The second number.</param>
        /// <param name="representationTolerance">The tolerance below which to assume the two numbers are equal.</param>
        /// <returns>Whether the two numbers are approximately equal to the defined representation tolerance.</returns>
        public static bool EqualsULP(this double left, double right, long representationTolerance = 5)
        {
            // Distance in representable doubles: adjacent doubles differ by 1, so the default
            // allows up to 5 steps apart.
            long leftLong = DoubleToTwosCompliment(left);
            long rightLong = DoubleToTwosCompliment(right);
            return Math.Abs(leftLong - rightLong) <= representationTolerance;
        }

        private static long DoubleToTwosCompliment(double value)
        {
            long d = DoubleToLong(value);
            // Negative doubles have the sign bit set and grow in magnitude as their bits grow;
            // subtracting from long.MinValue maps them below zero in order. -0.0 maps to 0, equal
            // to +0.0.
            return d >= 0 ? d : long.MinValue - d;
        }

        private static long DoubleToLong(double d)
        {
            var union = new DoubleLongUnion();
            union.Double = d;
            return union.Long;
        }
    }
}
