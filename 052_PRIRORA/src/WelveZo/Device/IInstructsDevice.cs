using WelveZo.Device;
using System.Diagnostics;

namespace WelveZo.Device
{
   /// <summary>
   /// Describes an instruction to a receiving device.
   /// </summary>
   internal interface IInstructsDevice
   {
      /// <summary>
      /// Used by server framework pieces to trace messages. 
      /// </summary>
      TraceSource TraceSource { get; }

      /// <summary>
      /// Output Dante Transmit Channel destination name
      /// </summary>
      string ChannelName { get; }

      /// <summary>
      /// Desired state of output
      /// </summary>
      bool DesiredState { get; }

   }
}
