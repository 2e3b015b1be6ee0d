/*
 * Internal attribute that takes a single string, which its constructor discards.
 */
namespace Routing.Views.Broadcast
{
    using System;
    
    
    internal class AssemblyInfoAttribute : System.Attribute
    {
        
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
