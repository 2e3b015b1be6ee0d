/*
 * Attribute taking one string, which its constructor discards.
 */
using System;

namespace SyncCardServer
{
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(String str)
    {
    }
  }
}
