/*
 * Defines an attribute whose string argument is accepted but never stored.
 */
using System;

namespace ControlSurfaceInfo;

class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(string str) { } }
