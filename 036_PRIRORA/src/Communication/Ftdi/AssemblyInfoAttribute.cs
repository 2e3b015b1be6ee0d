/*
 * Declares an attribute taking one string argument, which its constructor ignores.
 */
using System;

namespace Communication.Ftdi
{
  class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
