using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl.Annotations
{
    /// <summary>
    /// Marks an entry of a function id enum with how its function is displayed (020's mic amp parameter controller ids;
    /// read with <c>AttributeHelpers.GetFromEnumEntries</c>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayAsAttribute : Attribute
    {
        public DisplayAsAttribute(DisplayAs displayAs)
        {
            DisplayAs = displayAs;
        }

        public DisplayAs DisplayAs { get; }
    }
}
