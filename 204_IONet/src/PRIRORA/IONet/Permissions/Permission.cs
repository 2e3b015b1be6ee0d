using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Permissions
{
    public enum OwnerLevel { None, Full }

    public enum Priority { None, High }

    public enum ControlLevel { None, Full }

    /// <summary>
    /// What a client domain may do with a target domain: how far it owns it, with what
    /// priority, and how far it controls it.
    /// </summary>
    public sealed class Permission
    {
        public Permission(Address client, Address target, OwnerLevel ownerLevel, Priority priority, ControlLevel controlLevel)
        {
            Client = client;
            Target = target;
            OwnerLevel = ownerLevel;
            Priority = priority;
            ControlLevel = controlLevel;
        }

        public Address Client { get; }
        public Address Target { get; }
        public OwnerLevel OwnerLevel { get; }
        public Priority Priority { get; }
        public ControlLevel ControlLevel { get; }

        internal bool HasSameLevels(Permission other) =>
            OwnerLevel == other.OwnerLevel && Priority == other.Priority && ControlLevel == other.ControlLevel;

        public override string ToString() => $"{Client} -> {Target} [{OwnerLevel}, {Priority}, {ControlLevel}]";
    }
}
