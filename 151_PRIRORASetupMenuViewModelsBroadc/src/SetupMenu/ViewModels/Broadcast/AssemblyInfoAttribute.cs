/*
 * An attribute that takes one string and keeps nothing from it.
 */
namespace SetupMenu.ViewModels.Broadcast {
    using System;
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(String str) {
        }
    }
}
