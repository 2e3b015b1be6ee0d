namespace PRIRORA.IONet
{
    /// <summary>
    /// A part of a <see cref="DomainName"/>, by its place: the host's name is the first stage, and
    /// each level below takes the next number (stages for the host, sub host and slot; channels
    /// for the I/O and what lies below it). Levels no caller names stay unnamed (2, 4).
    /// </summary>
    public enum DomainField
    {
        /// <summary>No part: the name of no domain.</summary>
        None = 0,
        Stage1 = 1,
        Stage3 = 3,
        Channel5 = 5,
        Channel6 = 6,
    }
}
