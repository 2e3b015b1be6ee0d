namespace BroadcastOfflineConfig
{
  using System;

  /// <summary>
  /// ReSharper attribute to stop it flagging errors for attributes not referenced in our source code.
  /// </summary>
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str) { }
  }
}
