namespace PRIRORA.Snmp
{
    /// <summary>
    /// SNMP response status codes.
    /// </summary>
    public static class SnmpResponse
    {
        /// <summary>
        /// Status is unknown.
        /// </summary>
        public const int Unknown = 1;
        /// <summary>
        /// Response is good.
        /// </summary>
        public const int Good = 2;
        /// <summary>
        /// Response is bad.
        /// </summary>
        public const int Bad = 3;
    }
}
