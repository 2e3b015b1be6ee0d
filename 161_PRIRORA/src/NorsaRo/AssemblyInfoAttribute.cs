namespace NorsaRo
{
  using System;

  /// <summary>
  /// Attribute that carries revision information for the assembly
  /// </summary>
  internal class AssemblyInfoAttribute : Attribute
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class
    /// </summary>
    /// <param name="str">The revision information</param>
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
