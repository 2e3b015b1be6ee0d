using System.Runtime.Serialization;
using PRIRORA.IONet;

namespace PRIRORA.Routing.Remote.Querying
{
   /// <summary>
   /// A subject and a target address for a route; both are fully masked by default.
   /// </summary>
   [DataContract]
   public class AutoRoute
   {
      /// <summary>
      /// Fully masked addresses act as the "no address" value; GetAddresses skips such addresses.
      /// </summary>
      public AutoRoute()
      {
         Subject = Address.FullyMasked;
         Target = Address.FullyMasked;
      }

      public AutoRoute(Address subject, Address target)
      {
         Subject = subject;
         Target = target;
      }

      /// <summary>
      /// Mutable public static field holding one shared instance; its properties can only be set
      /// privately.
      /// </summary>
      public static AutoRoute Empty = new AutoRoute();

      [DataMember]
      public Address Subject { get; private set; }
      [DataMember]
      public Address Target { get; private set; }
   }
}
