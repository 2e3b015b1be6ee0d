/*
 * Attribute taking one string argument, which the constructor ignores and does not store.
 */
using System;

namespace ChannelView.Controls.Common
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
