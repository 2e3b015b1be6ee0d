/*
 * Defines an attribute whose constructor discards its string argument, and applies it to this
 * assembly.
 */
using System;

[assembly:BridgeDevice.AssemblyInfo("3.2.8.50849")]

namespace BridgeDevice {
    class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
