/*
 * An attribute whose string argument is discarded, so it records nothing.
 */
namespace WelveZo.Device
{
  using System;

  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
