/*
 * An attribute taking one string, which its constructor does not store.
 */
using System;

namespace GUIUtils {
  internal class AssemblyInfoAttribute : Attribute {
    public AssemblyInfoAttribute(string str) {
    }
  }
}
