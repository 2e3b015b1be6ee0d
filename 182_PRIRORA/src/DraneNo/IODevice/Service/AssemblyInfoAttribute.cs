/*
 * Declares an attribute whose constructor accepts one string and discards it.
 */
using System;

namespace DraneNo.IODevice.Service {
internal class AssemblyInfoAttribute : Attribute {
    public AssemblyInfoAttribute( string str ) { }
}
}
