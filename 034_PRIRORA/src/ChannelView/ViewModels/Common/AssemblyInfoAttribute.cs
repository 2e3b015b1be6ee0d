/*
 * Attribute taking one string argument, which it ignores and keeps nowhere.
 */
using System;
namespace ChannelView.ViewModels.Common
{

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
