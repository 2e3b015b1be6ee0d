/*
 * Attribute taking one string argument, which its constructor discards without storing.
 */
using System;

namespace ConsoleIO
{
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str) { }
  }
}
