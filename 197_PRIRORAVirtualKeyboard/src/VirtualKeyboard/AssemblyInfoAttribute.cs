/*
 * Tags the assembly with a build-info string, which the attribute's constructor accepts but
 * discards.
 */
using System;
using VirtualKeyboard;

[assembly: AssemblyInfo("$Revision: 50630 $$Change: 1444044 $VirtualKeyboard.cs $BuildDate: 2021-08-21 02:11:47 $PRIRORA")]

namespace VirtualKeyboard
{
   internal class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str)
      {
      }
   }
}
