using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Marks a device parameter id whose parameter only the owner of its domain may change (178's
    /// SpecifiedOwnershipContext collects the parameters so marked).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SubjectToOwnershipAttribute : Attribute
    {
    }
}
