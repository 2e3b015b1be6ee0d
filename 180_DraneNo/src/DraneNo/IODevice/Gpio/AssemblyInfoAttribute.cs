/*
 * Defines an attribute that accepts one string argument and keeps none of it.
 */
namespace DraneNo.IODevice.Gpio {
  using System;

  class AssemblyInfoAttribute : Attribute {
    #pragma warning disable RECS0150
    public AssemblyInfoAttribute(string str) {    }
    #pragma warning restore RECS0150
  }
}
