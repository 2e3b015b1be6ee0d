using System;
using System.Collections.Generic;
using PRIRORA.Communication.Ftdi;
using PRIRORA.ValdaRio;
using Xunit;
using static PRIRORA.ValdaRio.PriroraDeviceCommunication;

namespace Communication.Ftdi.Tests
{
    /// <summary>
    /// Runs 036's detector and device code over the D2XX stand-in (libFTD2XX.so), which behaves as
    /// the driver does with no FTDI chip plugged in.
    /// </summary>
    public class FtdiTests
    {
        static FtdiDeviceCommunication Device(string serial, string description = "adapter") =>
            FtdiDeviceCommunication.GetInstanceForDeviceNodeAndUpdate(
                new FtdiDriver.FT_DEVICE_LIST_INFO_NODE { SerialNumber = serial, Description = description });

        [Fact]
        public void DetectorReportsAnEmptyBusAsSuccessWithNoDevices()
        {
            IDetectsDevices detector = new FtdiDeviceDetector();

            Assert.True(detector.DetectDevices(out List<PriroraDeviceCommunication> devices));
            Assert.Empty(devices);
        }

        [Fact]
        public void OffWindowsAndMacTheLibraryCountsAsAbsentAndItsVersionUnknown()
        {
            IDetectsDevices detector = new FtdiDeviceDetector();

            Assert.False(detector.LibraryIsPresent());
            Assert.False(detector.GetLibraryVersion(out string version));
            Assert.Equal("unknown", version);
        }

        [Fact]
        public void OpenWriteAndReadFailAsTheDriverDoesWithNothingPluggedIn()
        {
            FtdiDeviceCommunication device = Device("FTNONE01");

            Assert.False(device.OpenDevice());
            Assert.False(device.IsOpen);

            uint sent = 5;
            Assert.False(device.SendBuffer(new byte[] { 1, 2, 3 }, 3, ref sent));
            Assert.Equal(0u, sent);

            uint read = 0;
            Assert.False(device.GetNumRxBytes(out uint available));
            Assert.False(device.ReadByteArray(new byte[2], 2, ref read));
            Assert.False(device.CloseDevice());
        }

        [Fact]
        public void OneSerialNumberMapsToOneDeviceWhoseDescriptionIsRefreshed()
        {
            FtdiDeviceCommunication first = Device("FTSAME01", "old");
            FtdiDeviceCommunication again = Device("FTSAME01", "new");

            Assert.Same(first, again);
            Assert.Equal("new", again.Description);
            Assert.NotSame(first, Device("FTOTHER1"));
        }

        [Fact]
        public void LineSettingsTheChipCannotDoAreRefusedBeforeTheDriver()
        {
            FtdiDeviceCommunication device = Device("FTLINE01");

            Assert.Throws<NotSupportedException>(() =>
                device.SetDataCharacteristics(new LineControl(StopBits.One, Parity.None, WordLength.Five)));
            Assert.Throws<NotSupportedException>(() =>
                device.SetDataCharacteristics(new LineControl(StopBits.OneHalf, Parity.None, WordLength.Eight)));
            // A setting the chip supports reaches the driver, which refuses the unopened handle.
            Assert.False(device.SetDataCharacteristics(new LineControl(StopBits.One, Parity.Even, WordLength.Eight)));
        }
    }
}
