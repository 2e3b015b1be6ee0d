/*
 * Defines an attribute that takes one string and keeps nothing, and attaches one instance of it to
 * this assembly.
 */
using System;
using SyncCardAdapter;

[assembly: AssemblyInfo("SyncCardAdapter, Version=3.2.8.50849, Culture=neutral, PublicKeyToken=3706a7310eea4ec6 #v3.2.8.50849 | 2011-10-06 16:26:57 | @(#)SyncCardAdapter | $Name: Saturn_v3_2_R3_1 $ $CCRevision: //SSW/Saturn/Dev/src/Adapters/SyncCardAdapter/SyncCardAdapter/Properties/AssemblyInfo.cs#42 $ | SyncCardAdapter | Sidebar Console Adapter Sync Card ")]

namespace SyncCardAdapter
{
    /// <summary>
    /// No AttributeUsage is declared, so the default targets apply, which allow the assembly-level
    /// use above.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is neither stored nor exposed, so it can be read only from the
        /// constructor-argument metadata through reflection.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
