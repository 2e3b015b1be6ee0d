/*
 * Declares an attribute taking one string that its constructor ignores.
 */
using System;
namespace Routing.Remote
{
   class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str)
      {
      }
   }

}
