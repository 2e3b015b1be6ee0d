/*
 * Marker attribute; the string given to its constructor is discarded.
 */
using System;

namespace PRIRORA.ModalDialogLib
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
