namespace RenveliaDanteDevice
{
  #region Using Directives

  using System;

  #endregion

  class AssemblyInfoAttribute : Attribute
  {
    /// <summary>
    /// Constructor for assembly info attribute.
    /// </summary>
    /// <param name="str">string for assembly info.</param>
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
