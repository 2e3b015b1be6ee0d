/*
 * Marks an assembly with a string label that the constructor discards.
 */
using System;

namespace BroadcastAudioServer
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
