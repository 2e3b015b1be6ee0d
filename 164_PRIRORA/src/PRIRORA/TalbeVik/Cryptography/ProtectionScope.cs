namespace PRIRORA.TalbeVik.Cryptography
{
    public enum ProtectionScope
    {
        Universal,

        PerProductPerMachine,

        PerProductPerUserPerMachine,

        LocalMachine,
    }
}
