/*
 * Turns the index list of the Midi regularity into device IO descriptions for one family profile.
 * Each index becomes an Io on the profile's slot and style, holding a single MIDI component. A
 * nested factory carries the profile into the Select delegate, so the profile has to be set before
 * any port is built.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using System.Linq;

namespace IpMidi
{
     internal class IpMidiIOBuilder : DeviceIOBuilder
     {
          public IpMidiIOBuilder()
          {
          }

          public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
          {
               PortIOFactory factory = new PortIOFactory();
               // Assigned before the delegate runs; ToArray forces every call to happen here, so
               // each port sees this profile.
               factory.profile = ioFamilyProfile;
               // Builds one DeviceIO per regular index of the IP MIDI ports' regularity (Midi), using that index
               // as both the Io number and the name.
               return AssignerRegularityHelper.AllRegulars(AssignerRegularity.Midi).Select<int, DeviceIO>(new System.Func<int, DeviceIO>(factory.BuildPortIO)).ToArray<DeviceIO>();
          }

          /// <summary>
          /// Equals int.MaxValue, so when cast to uint only the top bit is clear; both Io and
          /// component get it.
          /// </summary>
          public const int IoModeMask = 2147483647;
          private const int ComponentIndex = 1;

          private sealed class PortIOFactory
          {
               public IoFamilyProfile profile;

               public PortIOFactory()
               {
               }

               internal DeviceIO BuildPortIO(int portIndex)
               {
                    // Index 3, for example, gives Io number 3 named "3".
                    Io io = new Io(this.profile.Slot, (ushort)portIndex, this.profile.IoStyle, portIndex.ToString(), Signals.Midi, (uint)IpMidiIOBuilder.IoModeMask);
                    // Every port gets an identical component numbered 1 and named "1".
                    Component component = new Component(io, (ushort)IpMidiIOBuilder.ComponentIndex, IpMidiIOBuilder.ComponentIndex.ToString(), Signals.Midi, (uint)IpMidiIOBuilder.IoModeMask);
                    return new DeviceIO(io, new Component[]{ component });
               }
          }
     }
}
