/*
 * Declares an attribute that accepts a string and keeps nothing of it.
 */
using System;

namespace AssignerLatencyManager {
	internal class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute (String str) { } }
}
