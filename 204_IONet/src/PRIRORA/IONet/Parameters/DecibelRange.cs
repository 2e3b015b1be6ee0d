using System;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// The span of a gain parameter, in decibels. Its limits may change (e.g. a pad shifts a mic
    /// gain's range); <see cref="RangeChanged"/> tells of it.
    /// </summary>
    public sealed class DecibelRange
    {
        private double lowerLimitDecibels;
        private double upperLimitDecibels;

        public DecibelRange()
        {
        }

        public DecibelRange(float minimum, float maximum)
        {
            lowerLimitDecibels = minimum;
            upperLimitDecibels = maximum;
        }

        public float Minimum => (float)LowerLimitDecibels;
        public float Maximum => (float)UpperLimitDecibels;

        public double LowerLimitDecibels
        {
            get { return lowerLimitDecibels; }
            set
            {
                if (lowerLimitDecibels == value) { return; }
                lowerLimitDecibels = value;
                RangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double UpperLimitDecibels
        {
            get { return upperLimitDecibels; }
            set
            {
                if (upperLimitDecibels == value) { return; }
                upperLimitDecibels = value;
                RangeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the limits to the span from <paramref name="minimumDecibels"/> to
        /// <paramref name="maximumDecibels"/> moved by <paramref name="shiftDecibels"/> (the pad and
        /// operating level shift of a stage box's gain range); the maximum comes first.
        /// </summary>
        public void Configure(float maximumDecibels, float minimumDecibels, float shiftDecibels)
        {
            UpperLimitDecibels = maximumDecibels + shiftDecibels;
            LowerLimitDecibels = minimumDecibels + shiftDecibels;
        }

        public event EventHandler RangeChanged;
    }
}
