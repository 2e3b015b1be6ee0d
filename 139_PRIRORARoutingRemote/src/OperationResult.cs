using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.Routing.Remote
{
   /// <summary>
   /// The result of a routing operation, reporting whether the operation was successful.
   /// </summary>
   [DataContract]
   [ProtoContract]
   public sealed class OperationResult
   {
      /// <summary>
      /// Protobuf tag numbers are the wire identity of each field; renumbering breaks previously
      /// serialized data.
      /// </summary>
      [DataMember]
      [ProtoMember(1)]
      public int OperationId { get; set; }
      [DataMember]
      [ProtoMember(2)]
      public bool RoutingSuccess { get; set; }
   }
}
