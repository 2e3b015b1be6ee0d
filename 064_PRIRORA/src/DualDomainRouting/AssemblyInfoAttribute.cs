/*
 * Declares an attribute whose constructor takes one string and discards it.
 */
using System;

namespace DualDomainRouting
{
    internal class AssemblyInfoAttribute : Attribute
    {
        #region Constructors

        public AssemblyInfoAttribute(string str)
        {
        }

        #endregion
    }
}
