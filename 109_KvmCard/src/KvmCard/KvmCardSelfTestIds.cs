namespace KvmCard
{
    /// <summary>
    /// Identifiers for self test parameters to KVM card assigner control
    /// </summary>
    internal class KvmCardSelfTestIds
    {
        /// <summary>
        /// The values are the identifiers themselves, so changing one changes what is sent.
        /// </summary>
        public const ushort Parameter404 = 404;
        public const ushort Parameter409 = 409;
        public const ushort Parameter410 = 410;
        public const ushort Parameter411 = 411;
        public const ushort Parameter412 = 412;
        public const ushort Parameter413 = 413;
        public const ushort Parameter414 = 414;
        public const ushort Parameter415 = 415;
    }
}
