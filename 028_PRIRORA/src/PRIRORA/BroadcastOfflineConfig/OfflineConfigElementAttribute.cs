/*
 * Names a config element (required, non-null), its optional file extension and its client data
 * type, which ConfigElement reads at runtime.
 */
namespace PRIRORA.BroadcastOfflineConfig
{
  using System;

  using NetworkTypes;

  public class OfflineConfigElementAttribute : Attribute
  {
    public OfflineConfigElementAttribute(string name)
    {
      if (name == null) throw new ArgumentNullException(nameof(name));
      Name = name;
    }

    public string Name { get; private set; }

    public string FileExtension { get; set; }

    public ClientDataType DataType { get; set; }
  }
}
