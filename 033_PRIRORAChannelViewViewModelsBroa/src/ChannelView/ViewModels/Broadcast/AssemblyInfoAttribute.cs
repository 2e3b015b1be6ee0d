/*
 * Marks the assembly six times with string values through an internal attribute whose constructor
 * discards its argument, so the values exist only as attribute data in the assembly metadata.
 */
using System;
using ChannelView.ViewModels.Broadcast;

[assembly: AssemblyInfoAttribute("1")]
[assembly: AssemblyInfoAttribute("2014-10-29 11:35")]
[assembly: AssemblyInfoAttribute("3.2.8.50849")]
[assembly: AssemblyInfoAttribute("856c757615d5ea6ca49fc00945d1139304126a13")]
[assembly: AssemblyInfoAttribute("release")]
[assembly: AssemblyInfoAttribute("Release")]


namespace ChannelView.ViewModels.Broadcast
{
    using System;

    /// <summary>
    /// AllowMultiple = true is what lets the six assembly-level uses above coexist; without it the
    /// repeated attribute would not compile.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is not stored, so it can be read back only through the attribute's
        /// constructor arguments via reflection, not through any member of an instance.
        /// </summary>
        public AssemblyInfoAttribute ( string str ) { }
    }
}
