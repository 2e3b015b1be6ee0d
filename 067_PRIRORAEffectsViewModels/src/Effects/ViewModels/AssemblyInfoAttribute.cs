/*
 * Attribute whose constructor accepts a name that it neither stores nor exposes.
 */
using System;

namespace Effects.ViewModels
{
    internal class AssemblyInfoAttribute
        : Attribute
    {
        public AssemblyInfoAttribute(
            string name
        )
        {

        }
    }
}
