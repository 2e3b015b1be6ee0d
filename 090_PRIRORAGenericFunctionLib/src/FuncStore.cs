/*
 * Pairs a function signature string with its ungrouped value as one serializable record for
 * storage files and mementos.
 */
using PRIRORA.NetworkTypes;

using System.Runtime.Serialization;

namespace PRIRORA.GenericFunctionLib
{
  [DataContract]
  class FuncStore
  {
    [DataMember]
    public string NameKey { get => nameKey; set => nameKey = value; }
    [DataMember]
    public ValueEventArgs FuncVal { get => funcVal; set => funcVal = value; }

    private string nameKey;
    private ValueEventArgs funcVal;
  }
}
