/*
 * Hides the assembly from COM, opens its internals to the unit test assembly, and declares an
 * attribute whose constructor ignores its string.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("DanteHC.Bridge.Tests.Unit")]

namespace DanteHC.Bridge
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
