using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Permissions
{
    public enum OwnerLevel
    {
        None,
        Full,
        /// <summary>The client owns the target domain.</summary>
        Owned,
        /// <summary>The client uses the target domain as a guest of its owner.</summary>
        Guest,
        /// <summary>The client is the owner of the whole target domain (its host).</summary>
        DomainOwner,
    }

    public enum Priority
    {
        None,
        High,
        Normal,
        Low,
        /// <summary>Overrides the routes of permissions of normal priority.</summary>
        Overriding,
    }

    public enum ControlLevel
    {
        None,
        Full,
        Default,
        /// <summary>Full control, which no other client may share.</summary>
        FullControl,
    }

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
