namespace PRIRORA.DualDomainRouting
{
    /// <summary>
    /// The class responsible for making modifications to <see cref="string"/>s which
    /// will be printed to the status bar.
    /// </summary>
    public static class StatusBarFormatter
    {
        /// <summary>
        /// Applies the <see cref="StatusBarFormatFlags"/> to the <see cref="string"/>s
        /// which are to be printed to the status bar.
        /// </summary>
        /// <param name="domainName">
        /// The <see cref="string"/> being printed to the status bar.
        /// </param>
        /// <param name="flags">
        /// The <see cref="StatusBarFormatFlags"/>, indicating what format modifications are to be
        /// applied to the string.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>
        /// </returns>
        public static string Format(this string domainName, StatusBarFormatFlags flags)
        {
            // The steps run in this order. Dots become spaces first, so the mono check below sees
            // " M" even when the name ended with ".M".
            if (flags.HasBitFlag(StatusBarFormatFlags.SpaceSeparated))
            {
                domainName = domainName.Replace('.', ' ');
            }

            if (flags.HasBitFlag(StatusBarFormatFlags.AbbreviateCompensated))
            {
                // This is a literal, case-sensitive match. A name with other casing is left as it
                // is.
                domainName = domainName.Replace("(Compensated)", "(Comp)");
            }

            // The two characters are removed only at the very end of the name. For example "Ch1 M"
            // becomes "Ch1", while "Ch1 MX" is left unchanged.
            if (flags.HasBitFlag(StatusBarFormatFlags.RemoveMonoLabel) && domainName.EndsWith(" M"))
            {
                domainName = domainName.Remove(domainName.Length - 2, 2);
            }

            return domainName;
        }

        /// <summary>
        /// Determines whether <paramref name="individualFlag"/> is a part of, and within
        /// the <paramref name="groupOfFlags"/>.
        /// </summary>
        /// <param name="groupOfFlags">
        /// A combination of individual <see cref="StatusBarFormatFlags"/>.
        /// </param>
        /// <param name="individualFlag">
        /// An individual <see cref="StatusBarFormatFlags"/> being checked as being
        /// part of, and within, the <paramref name="groupOfFlags"/>.
        /// </param>
        /// <returns>
        /// True if <paramref name="groupOfFlags"/> contains the <paramref name="individualFlag"/>.
        /// </returns>
        public static bool HasBitFlag(this StatusBarFormatFlags groupOfFlags, StatusBarFormatFlags individualFlag)
        {
            // Every bit of individualFlag must be set. If individualFlag is zero, the result is
            // always true.
            return (groupOfFlags & individualFlag) == individualFlag;
        }
    }
}
