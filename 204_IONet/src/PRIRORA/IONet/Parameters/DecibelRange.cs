namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// The span of a gain parameter, in decibels.
    /// </summary>
    public sealed class DecibelRange
    {
        public DecibelRange(float minimum, float maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public float Minimum { get; }
        public float Maximum { get; }
    }
}
