using System;
using System.Collections.Generic;
using PRIRORA.DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace DawControl.Tests
{
    public class DawControlTests
    {
        class Port : IMidiPort
        {
            public readonly List<string> Sent = new List<string>();
            public int Index => 3;
            public void TxMsg(byte[] data, int msDelayAfterSend = 0) => Sent.Add(BitConverter.ToString(data));
        }

        class Actions : IDawActionHandler
        {
            public readonly List<string> Received = new List<string>();
            public void ExecuteAction(DawControlMessage msg, int portChan, DawControlValue value, IncomingMessagePortBehaviour ifMultiPort) =>
                Received.Add($"{msg} {portChan} {Text(value)}");
        }

        /// <summary>A lamp state by its plain name (LedStatus gives some states two names).</summary>
        static string Text(DawControlValue value)
        {
            if (!(value is LedDawControlValue led))
                return value.ToString();
            return led.Value == LedStatus.On ? "On" : led.Value == LedStatus.Off ? "Off" : led.Value == LedStatus.Flash ? "Flash" : "?";
        }

        class Ports : IManagesDawPorts
        {
            public readonly Dictionary<int, CallbackDawActionHandler> Handlers = new Dictionary<int, CallbackDawActionHandler>();
            public IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum) => new[] { 1, 2 };
            public CallbackDawActionHandler GetDawActionHandler(int portNum) => Handlers[portNum];
        }

        /// <summary>A protocol handler on a MIDI port, with its decoded messages recorded.</summary>
        static (DawProtocolHandler Handler, MidiHandler Midi, Port Port, Actions Actions) Connect(IDawControlInterface daw)
        {
            var port = new Port();
            var midi = new MidiHandler(port);
            var actions = new Actions();
            midi.InstallMidiInterface(daw.DawProtocolHandler);
            daw.DawProtocolHandler.InstallDawActionHandler(actions);
            return (daw.DawProtocolHandler, midi, port, actions);
        }

        static byte[] Bytes(params int[] values) => Array.ConvertAll(values, v => (byte)v);

        [Fact]
        public void HuiFaderMoveSendsTenBitPositionAsMsbThenLsbController()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                // 0 dB is position 766 on the HUI law: MSB 0x5F on controller 0x02, LSB 0x60 on 0x22.
                c.Handler.SendMessageToDaw(2, DawControlMessage.Fader, new DoubleDawControlValue(0.0), out bool? tally);

                Assert.Equal(new[] { "B0-02-5F-B0-22-60" }, c.Port.Sent);
                Assert.True(tally);
            }
        }

        [Fact]
        public void McuFaderMoveSendsPitchWheelOnTheStripChannel()
        {
            using (var mcu = new McuInterface(true, DawType.LogicPro, false))
            {
                var c = Connect(mcu);

                // 0 dB is position 777 on the Logic Pro law: pitch wheel on MIDI channel 2, LSB 0x10, MSB 0x61.
                c.Handler.SendMessageToDaw(2, DawControlMessage.Fader, new DoubleDawControlValue(0.0), out bool? tally);

                Assert.Equal(new[] { "E2-10-61" }, c.Port.Sent);
                Assert.True(tally);
            }
        }

        [Fact]
        public void HuiFaderAboveTheLawIsClampedAndAFaderWithoutDecibelsSendsNothing()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                c.Handler.SendMessageToDaw(1, DawControlMessage.Fader, new DoubleDawControlValue(20.0), out bool? _);
                c.Handler.SendMessageToDaw(1, DawControlMessage.Fader, new IntDawControlValue(500), out bool? tally);

                Assert.Equal(new[] { "B0-01-7F-B0-21-60" }, c.Port.Sent);
                Assert.Null(tally);
            }
        }

        [Fact]
        public void HuiSwitchPressAndMarkerStepsAreSentAsZoneAndPort()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                c.Handler.SendMessageToDaw(3, DawControlMessage.Solo, SwitchDawControlValue.Press);
                c.Handler.SendMessageToDaw(0, DawControlMessage.Next, SwitchDawControlValue.Press);
                c.Handler.SendMessageToDaw(0, DawControlMessage.Prev, SwitchDawControlValue.Press);
                c.Handler.SendMessageToDaw(0, DawControlMessage.Prev, SwitchDawControlValue.Press);

                // Solo is port 3 of strip 3's zone, with 0x40 for the press. A marker goes to the DAW as
                // keypad point, its digits, point: Next from marker 1 gives 2, and Prev stops at 1.
                const string point = "B0-0F-13-B0-2F-45-B0-0F-13-B0-2F-05";
                const string two = "B0-0F-13-B0-2F-43-B0-0F-13-B0-2F-03";
                const string one = "B0-0F-13-B0-2F-41-B0-0F-13-B0-2F-01";
                Assert.Equal(new[]
                {
                    "B0-0F-03-B0-2F-43",
                    point + "-" + two + "-" + point,
                    point + "-" + one + "-" + point,
                    point + "-" + one + "-" + point,
                }, c.Port.Sent);
            }
        }

        [Fact]
        public void HuiControllersFromTheDawBecomeFaderDecibelsAndSwitchLamps()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                c.Midi.RxSingleMessage(Bytes(0xB0, 0x02, 0x5F)); // fader 2 MSB: held until its LSB
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x22, 0x60)); // fader 2 LSB: position 766
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x0C, 0x03)); // zone 3 (strip 3)
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x2C, 0x43)); // port 3 (solo) on
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x2C, 0x03)); // port 3 off
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x0C, 0x0E)); // zone 14 (transport)
                c.Midi.RxSingleMessage(Bytes(0xB0, 0x2C, 0x44)); // port 4 (play) on

                Assert.Equal(new[] { "Fader 2 0", "Solo 3 On", "Solo 3 Off", "TcPlay 0 On" }, c.Actions.Received);
            }
        }

        [Fact]
        public void HuiScribbleNameFromTheDawHasUnprintableCharactersReplaced()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                c.Midi.RxSingleMessage(Bytes(0xF0, 0x00, 0x00, 0x66, 0x05, 0x00, 0x10, 0x02, 'V', 'o', 0x01, 'x', 0xF7));
                // Another maker's SysEx is not a HUI response.
                c.Midi.RxSingleMessage(Bytes(0xF0, 0x00, 0x00, 0x67, 0x05, 0x00, 0x10, 0x03, 'B', 'a', 's', 's', 0xF7));

                Assert.Equal(new[] { "ChName 2 Vo_x" }, c.Actions.Received);
            }
        }

        [Fact]
        public void HuiPeakIsComparedWithAndSentOnTheSignalsMeterScale()
        {
            using (var hui = new HuiInterface(true, false))
            {
                var c = Connect(hui);

                c.Midi.RxSingleMessage(Bytes(0xA0, 0x02, 0x05)); // strip 2 left signal 5: meter 6
                c.Midi.RxSingleMessage(Bytes(0xA0, 0x02, 0x26)); // left peak 6: meter 7

                Assert.Equal(new[] { "MetersLeft 2 6", "MetersLeftClip 2 False", "MetersLeftPeak 2 6", "MetersLeft 2 7" }, c.Actions.Received);
            }
        }

        [Fact]
        public void McuNoteOnVelocityGivesLampOnFlashOrOffForTheStrip()
        {
            using (var mcu = new McuInterface(true, DawType.Cubase, false))
            {
                var c = Connect(mcu);

                // Solo notes start at 0x08, one per strip.
                c.Midi.RxSingleMessage(Bytes(0x90, 0x0B, 0x7F));
                c.Midi.RxSingleMessage(Bytes(0x90, 0x0B, 0x01));
                c.Midi.RxSingleMessage(Bytes(0x90, 0x0B, 0x00));

                Assert.Equal(new[] { "Solo 3 On", "Solo 3 Flash", "Solo 3 Off" }, c.Actions.Received);
            }
        }

        [Fact]
        public void McuPitchWheelFromTheDawMovesStripOrMasterFader()
        {
            using (var mcu = new McuInterface(true, DawType.LogicPro, false))
            {
                var c = Connect(mcu);

                // Position 777, 0 dB on the Logic Pro law.
                c.Midi.RxSingleMessage(Bytes(0xE1, 0x10, 0x61));
                c.Midi.RxSingleMessage(Bytes(0xE8, 0x10, 0x61));
                c.Midi.RxSingleMessage(Bytes(0xE9, 0x10, 0x61)); // no fader on channel 9

                Assert.Equal(new[] { "Fader 1 0", "MasterFader 0 0" }, c.Actions.Received);
            }
        }

        [Fact]
        public void McuChannelNamesSysExUpdatesTheTouchedNameOnlyForThisDevice()
        {
            using (var mcu = new McuInterface(true, DawType.Cubase, false))
            {
                var c = Connect(mcu);

                // Seven characters written from position 7 fill strip 1's name.
                c.Midi.RxSingleMessage(Bytes(0xF0, 0x00, 0x00, 0x66, 0x14, 0x12, 0x07, 'A', 'B', 'C', 'D', 'E', 'F', 'G', 0xF7));
                // The same message for an extender (device 0x15) is not for the master.
                c.Midi.RxSingleMessage(Bytes(0xF0, 0x00, 0x00, 0x66, 0x15, 0x12, 0x00, 'X', 0xF7));

                Assert.Equal(new[] { "ChName 1 ABCDEFG" }, c.Actions.Received);
            }
        }

        [Fact]
        public void McuConnectionQueryCarriesSerialNumberAndChallenge()
        {
            using (var mcu = new McuInterface(true, DawType.Cubase, false))
            {
                var c = Connect(mcu);

                c.Handler.SendMessageToDaw(0, DawControlMessage.ConnectionQuery, null);

                // Master device 0x14, message 0x01; the serial number ends in the port index (3).
                Assert.Equal(new[] { "F0-00-00-66-14-01-31-32-33-34-35-36-33-01-02-03-04-F7" }, c.Port.Sent);
            }
        }

        [Fact]
        public void UpdateFromTheDawsFirstPortReachesEveryPortAndFromAnotherPortNone()
        {
            var ports = new Ports();
            var received = new List<string>();
            foreach (int portNum in new[] { 1, 2 })
            {
                var handler = new CallbackDawActionHandler(ports, portNum);
                handler.RegisterCallback(DawControlMessage.Solo, 0, (port, chan, value) => received.Add($"{port} {Text(value)}"), null);
                ports.Handlers[portNum] = handler;
            }

            ((IDawActionHandler)ports.Handlers[2]).ExecuteAction(DawControlMessage.Solo, 0, LedDawControlValue.LedOn, IncomingMessagePortBehaviour.FirstPortUpdatesAll);
            ((IDawActionHandler)ports.Handlers[1]).ExecuteAction(DawControlMessage.Solo, 0, LedDawControlValue.LedOff, IncomingMessagePortBehaviour.FirstPortUpdatesAll);
            ((IDawActionHandler)ports.Handlers[2]).ExecuteAction(DawControlMessage.Solo, 0, LedDawControlValue.LedOn, IncomingMessagePortBehaviour.StraightThrough);

            Assert.Equal(new[] { "1 Off", "2 Off", "2 On" }, received);
        }
    }
}
