/*
 * Declares an attribute whose one string argument the constructor does not store.
 */
using System;

namespace BroadcastEffectsMenu
{
    
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string s)
        {
            
        }
    }

}
