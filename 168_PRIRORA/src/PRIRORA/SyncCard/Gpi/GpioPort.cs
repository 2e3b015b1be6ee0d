using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.Severity;
using PRIRORA.SyncCardInterface;
using GpioCollection = PRIRORA.NetworkTypes.GpioLib.GpioCollection;

namespace PRIRORA.SyncCard.Gpi
{
    /// <summary>
    /// Converts between GPI collections and the card's 4-byte GPIO bit field, and raises an event
    /// when new input states arrive.
    /// </summary>
    public class GpioPort
    {
        private readonly IProvidesPortComms _commsProvider;
        private GpioCollection _lastOutputData;
        private GpioCollection _lastInputData;

        /// <summary>
        /// Raised when the GPI input data changes
        /// </summary>
        /// <remarks>Subscribe to this event to get notified of GPI input data changes.</remarks>
        public event EventHandler<GpiInputDataEventArgs> ReceivedGpiInputData;



        /// <summary>
        /// Construct the port
        /// </summary>
        public GpioPort(IProvidesPortComms commsProvider)
        {
            _commsProvider = commsProvider;
        }

        /// <summary>
        /// Location of a GPIO bit within the data bytes
        /// </summary>
        internal struct BitLocation
        {
            public byte ByteNo { get; set; }
            public byte Mask { get; set; }
        }

        /// <summary>
        /// Output bytes
        /// </summary>
        private static readonly BitLocation[] OutputBitLocations = {
            new BitLocation { ByteNo = 2, Mask = 0x01 },
            new BitLocation { ByteNo = 2, Mask = 0x02 },
            new BitLocation { ByteNo = 2, Mask = 0x04 },
            new BitLocation { ByteNo = 2, Mask = 0x08 },
            new BitLocation { ByteNo = 2, Mask = 0x10 },
            new BitLocation { ByteNo = 2, Mask = 0x20 },
            new BitLocation { ByteNo = 2, Mask = 0x40 },
            new BitLocation { ByteNo = 2, Mask = 0x80 },
            new BitLocation { ByteNo = 1, Mask = 0x01 },
            new BitLocation { ByteNo = 1, Mask = 0x02 },
            new BitLocation { ByteNo = 1, Mask = 0x04 },
            new BitLocation { ByteNo = 1, Mask = 0x08 }
        };

        /// <summary>
        /// Input bytes
        /// </summary>
        private static readonly BitLocation[] InputBitLocations = {
            new BitLocation { ByteNo = 1, Mask = 0x08 },
            new BitLocation { ByteNo = 1, Mask = 0x04 },
            new BitLocation { ByteNo = 1, Mask = 0x02 },
            new BitLocation { ByteNo = 1, Mask = 0x01 },
            new BitLocation { ByteNo = 0, Mask = 0x80 },
            new BitLocation { ByteNo = 0, Mask = 0x40 },
            new BitLocation { ByteNo = 0, Mask = 0x20 },
            new BitLocation { ByteNo = 0, Mask = 0x10 },
            new BitLocation { ByteNo = 0, Mask = 0x08 },
            new BitLocation { ByteNo = 0, Mask = 0x04 },
            new BitLocation { ByteNo = 0, Mask = 0x02 },
            new BitLocation { ByteNo = 0, Mask = 0x01 }
        };


        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("SyncCard.GpioPort");

        /// <summary>
        /// Sends GPI output status values to the hardware
        /// </summary>
        /// <returns>true if successful, false if failed</returns>
        /// <remarks>Sets the desired state of the General Purpose Output signals on the Sync Card</remarks>
        /// <param name="gpiOuptutStates">Desired states of General Purpose Outputs </param>
        public bool SendGpiOutputStates(GpioCollection gpiOuptutStates)
        {
            // This is stored before sending, so Show reports it even if the send fails.
            _lastOutputData = gpiOuptutStates;

            bool result = false;
            var data = BuildGpiOutputData(gpiOuptutStates);

            var syncCardMessage = SyncCardTxMessage.Allocate(3);
            // The whole 4-byte array is sent. Byte 3 is always zero because no output maps to it.
            syncCardMessage.AddBuffer(data, 0, (byte)4);
            syncCardMessage.End();
            if (!_commsProvider.SendMessageToHardware(syncCardMessage) )
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, $"SendGpiOutputStates: failed to send {syncCardMessage}");
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Information, 0, $"SendGpiOutputStates: sent GPIO message {syncCardMessage}");
                result = true;
            }

            // The message is returned without try/finally, so an exception from the provider
            // leaves it out of the pool.
            SyncCardTxMessage.Return(syncCardMessage);
            return result;
        }

        /// <summary>
        /// Process received GPI data
        /// </summary>
        /// <param name="rxMessage">the data</param>
        /// <returns>the GPI inputs, or null if the data was invalid</returns>
        /// <remarks>This will raise the ReceivedGpiInputData event to notify other classes of the change in GPI value</remarks>
        private GpioCollection ProcessGpiRxData( ref SyncCardRxMessage rxMessage )
        {
            if (rxMessage == null)
            {
                throw new ArgumentNullException(nameof(rxMessage));
            }

            Tracer.TraceEvent(TraceEventType.Information, 0, $"Got GPI data {rxMessage}");

            // Only a payload of exactly 4 bytes is accepted. Other lengths return null without
            // returning the message to the pool.
            if (rxMessage.PayloadLength != 4)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, $"Received invalid length GPI input data {rxMessage}");
                return null;
            }

            // The payload is copied out of the pooled buffer first, so the decoded states do not
            // depend on the buffer after Return.
            var rxData = new byte[rxMessage.PayloadLength];
            Array.Copy(rxMessage.PayloadBuffer, rxData, rxMessage.PayloadLength);

            _lastInputData = BuildGpiInputsFromBitField(rxData);
            if (_lastInputData != null)
            {
                // The event is raised while the message is still held, before Return.
                ReceivedGpiInputData?.Invoke(this,
                    new GpiInputDataEventArgs() { GpiInputData = _lastInputData });
            }

            SyncCardRxMessage.Return(rxMessage);
            rxMessage = null;

            return _lastInputData;
        }

        /// <summary>
        /// Processes Gpi Data messages incoming from the hardware
        /// </summary>
        /// <remarks>Raises an ReceivedGpiInputData event to alert other classes of the
        /// new GPI input data</remarks>
        /// <param name="rxMessage">The freshly retrieved data</param>
        public void ProcessGpioData( SyncCardRxMessage rxMessage )
        {
            ProcessGpiRxData(ref rxMessage);
        }

        /// <summary>
        /// Instructs the Sync Card to send the current GPI input data
        /// </summary>
        /// <param name="show">boolean indicating whether to write to the console</param>
        /// <remarks>The current GPI input states are output on the ReceivedGpiInputData event.</remarks>
        public void RequestGpiData( bool show = false )
        {
            var syncCardMessage = SyncCardTxMessage.Allocate(34);
            syncCardMessage.End();
            if (show)
            {
                Console.WriteLine("Send request GPI {0}", syncCardMessage);
            }
            // 130 is passed as the message code that the response must match. A null result means
            // no response came back.
            var rxMessage = _commsProvider.SendMessageToHardwareAndAwaitResponse(syncCardMessage,
                130);

            // The request message is returned before the response is processed, because it is no
            // longer needed.
            SyncCardTxMessage.Return(syncCardMessage);

            if (rxMessage != null)
            {
                var gpioInputs = ProcessGpiRxData(ref rxMessage);
                if (gpioInputs != null)
                {
                    if (show)
                    {
                        Console.WriteLine(gpioInputs);
                    }
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "RequestGpiData: failed to process GPI data.");
                }
            }
            else
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "RequestGpiData: failed to get GPI data.");
            }

        }

        /// <summary>
        /// Data layout for GPI Outputs
        /// </summary>
        /// <param name="outputCollection">the GPI output state settings</param>
        /// <returns>array of 4 bytes of data</returns>
        private static byte[] BuildGpiOutputData(GpioCollection outputCollection)
        {
            var gpioList = outputCollection.GpioList;
            // The collection must hold at least 12 entries. Entries beyond the twelfth are
            // ignored.
            if (gpioList.Count < 12)
            {
                throw new ArgumentException(@"Collection does not contain enough elements", nameof(outputCollection));
            }
            var result = new byte[4];
            for (int i = 0; i < 12; i++)
            {
                // Only On sets a bit. Any other state leaves the bit cleared.
                if (gpioList[i].Status == Gpio.State.Set)
                {
                    result[OutputBitLocations[i].ByteNo] |= OutputBitLocations[i].Mask;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a collection of GPI Inputs corresponding to the value of a 8-bit data array
        /// </summary>
        /// <param name="dataArray">the 8-bit array generated by the Sync Card for GPI input data</param>
        /// <returns>GPIO inputs</returns>
        private GpioCollection BuildGpiInputsFromBitField(byte[] dataArray)
        {
            if (dataArray == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "BuildGpiInputsFromBitField: Received null GPI input data");

                return null;
            }

            // Inputs are numbered from 1, in InputBitLocations order.
            int gpioNum = 1;
            //decode state of the first 12 GPI inputs
            List<Gpio> lhsGpioCollection = new List<Gpio>();
            foreach (var path in InputBitLocations)
            {
                // Bytes 2 and 3 of the 4-byte input payload are never read.
                Gpio.State aState = ((dataArray[path.ByteNo] & path.Mask) != 0) ? Gpio.State.Set : Gpio.State.NotSet;
                lhsGpioCollection.Add(new Gpio(gpioNum, aState));
                gpioNum++;

            }

            return new GpioCollection(lhsGpioCollection);
        }

        /// <summary>
        /// Write the class state to the console
        /// </summary>
        /// <param name="preamble">string to put in front of state</param>
        public void Show(string preamble = null)
        {
            Console.WriteLine($"{preamble}Last GPI Output states sent: {_lastOutputData?.ToString() ?? "Nothing sent"}");
            Console.WriteLine($"{preamble}Last GPI Input state received: {_lastInputData?.ToString() ?? "Nothing recevied"}");
        }

    }
}
