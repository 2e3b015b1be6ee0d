using System;
using System.Runtime.Serialization;

namespace PRIRORA.ProjectLib
{
  /// <summary>
  /// Data object that is sent to the server -- specifies a show file modification event
  /// </summary>
  [DataContract]
  public class FileModificationLogData : WorkElementData
  {
    public FileModificationLogData()
    {
    }

    [DataMember]
    public string FsPath { get; set; }

    [DataMember]
    public bool IsDir { get; set; }

    [DataMember]
    public DateTime ModificationTime { get; set; }

    [DataMember]
    public FileModificationType ModificationType { get; set; }

    public override string ToString()
    {
      // IsDir selects the "Dir" or "File" label shown between the modification type and the path.
      return string.Format("{0}:{1} path='{2}', time={3}", ModificationType, IsDir ? "Dir" : "File", FsPath, ModificationTime.ToString());
    }
  }
}
