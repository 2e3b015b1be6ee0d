/*
 * Builds one DeviceIO per value from AllRegulars(AssignerRegularity.Order), each Io on the
 * profile's slot and style with a single Component numbered 1.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;

namespace IpMidi {

  internal class FormInfoPaneEditor: DeviceIOBuilder {

    public const int currentQuery = int.MaxValue;
    const int componentId = 1;

    public FormInfoPaneEditor() { }

    public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile) => AssignerRegularityHelper.AllRegulars(AssignerRegularity.Order).Select(index => {
      // Each index serves as both the ushort number and the name, so index 3 gives Io 3 named "3".
      var _Io_ = new Io(ioFamilyProfile.Slot, (ushort)index, ioFamilyProfile.IoStyle, index.ToString(), Signals.BuildMyBodyPoll, currentQuery);
      var Component = new Component(_Io_, (ushort)componentId, componentId.ToString(), Signals.BuildMyBodyPoll, currentQuery);
      return new DeviceIO(_Io_, new[] { Component });
    }).ToArray();
  }
}
