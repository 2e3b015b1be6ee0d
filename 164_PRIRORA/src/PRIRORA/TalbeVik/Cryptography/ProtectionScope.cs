namespace PRIRORA.TalbeVik.Cryptography
{
    public enum ProtectionScope
    {
        /// <summary>
        /// Universal is 0, the default for an uninitialised value.
        /// </summary>
        Universal,

        PerProductPerMachine,

        PerProductPerUserPerMachine,

        LocalMachine,

        // The data protection scope of the current user: per user, per machine.
        DATAPROTECTION_SCOPE_CURRENT_USER = PerProductPerUserPerMachine,

        /// <summary>
        /// This is an alias and has the same value as LocalMachine.
        /// </summary>
        Machine = LocalMachine,
    }
}
