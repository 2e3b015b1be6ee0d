using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks the parameter id whose parameter gives its domain's local ownership state (the
    /// owner-name parameter id that shares its protocol id carries the name only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ProvidesLocalOwnershipStateAttribute : Attribute
    {
    }
}
