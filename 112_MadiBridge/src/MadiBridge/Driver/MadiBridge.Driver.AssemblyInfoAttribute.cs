using System;

// ReSharper disable once CheckNamespace
namespace MadiBridge.Driver {
    /// <summary>
    /// Marker attribute; the constructor ignores its string argument and stores nothing.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }
}
