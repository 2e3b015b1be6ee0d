using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks a device parameter id as a macro acting on the ownership of every GPO of the device at
    /// once (own all unowned, own or take all, release all owned).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GpoOwnershipMacroAttribute : Attribute
    {
    }
}
