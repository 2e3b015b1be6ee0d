using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A set of values of an enum, such as the setup menu items that are allowed now (151's SetupViewModel enables the
    /// menu items in it, 078's screen page menu raises it).
    /// </summary>
    public class EnumHashSetEventArgs<TEnum> : EventArgs where TEnum : struct
    {
        public EnumHashSetEventArgs(HashSet<TEnum> enumHashSet)
        {
            EnumHashSet = enumHashSet;
        }

        public HashSet<TEnum> EnumHashSet { get; }
    }
}
