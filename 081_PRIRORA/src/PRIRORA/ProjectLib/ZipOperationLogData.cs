/*
 * Records one zip or unzip operation as a data contract work element, holding the archive path,
 * the directory path, the time and the direction.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.ProjectLib
{
  [DataContract]
  public class ZipOperationLogData : WorkElementData
  {
    public ZipOperationLogData()
    {
    }

    [DataMember]
    public string ZipFilePath { get; set; }

    [DataMember]
    public string ZipDirPath { get; set; }

    [DataMember]
    public DateTime ModificationTime { get; set; }

    [DataMember]
    public bool Decompress { get; set; }

    public override string ToString()
    {
      // Decompress sets the arrow direction. True prints file > dir as UnZip, and false prints dir
      // > file as Zip.
      if (Decompress)
      {
        return "UnZip: file:" + ZipFilePath + " > dir:" + ZipDirPath + " Time:" + ModificationTime.ToLongTimeString();
      }
      else
      {
        return "Zip: dir:" + ZipDirPath + " > file:" + ZipFilePath + " Time:" + ModificationTime.ToLongTimeString();
      }
    }
  }
}
