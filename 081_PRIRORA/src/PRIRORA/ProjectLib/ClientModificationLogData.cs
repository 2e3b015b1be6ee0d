/*
 * Carries one client modification event as a data contract work element: the kind of change, when
 * it happened, and which clients it touched, plus a single-line text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.ProjectLib
{
  [DataContract]
  public class ClientModificationLogData : WorkElementData
  {
    public ClientModificationLogData()
    {
    }

    [DataMember]
    public Modification ModificationType { get; set; }

    [DataMember]
    public DateTime DataModificationTime { get; set; }

    [DataMember]
    public List<string> ModifiedClientNames { get; set; }

    public override string ToString()
    {
      // The text joins type, time of day and comma-separated client names with colons.
      return ModificationType + ":Time:" + DataModificationTime.ToLongTimeString() + ":" + string.Join(",", ModifiedClientNames);
    }
  }
}
