using System;

namespace PRIRORA.RoutingEngine.Validation
{
    /// <summary>What a client's validation against a domain found; a set of flags.</summary>
    [Flags]
    public enum ValidationCodes
    {
        None = 0,
        Permitted = 1 << 0,
        Exclusive = 1 << 1,
        Overriden = 1 << 2,
        ExistingOwnerRoutes = 1 << 3,
        ExistingGuestRoutes = 1 << 4,
    }
}
