 /*
  * An abstract base for tile devices that adds the tile type and the tile firmware path to
  * PriroraDevice. Each tile has one firmware module, index 0, whose file bytes are sent unchanged.
  * PrepareTileForFirmwareUpdate sends a checksum command. TransmitFirmwareDataToDevice writes the
  * image as flash blocks of at most 128 bytes, each carrying its offset and length, and resends a
  * block when the device replies unexpectedly. The tile type is also added to tile value events,
  * to console output and to ToString.
  */
 using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DeviceManagement;
using PRIRORA.Diagnostics.Timing;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
    public abstract class Tile : PriroraDevice
    {
        private readonly TileType m_tileType;

        protected Tile(int tileId, TileType tileType, TileManager tileManager,
            double defaultRedScalingFactor = 1.0, double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0)
            : base(tileId, tileManager, defaultRedScalingFactor, defaultGreenScalingFactor, defaultBlueScalingFactor)
        {
            m_tileType = tileType;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Tile");

        /// <summary>
        /// This property is sealed, so every tile subclass uses the same search key.
        /// </summary>
        protected sealed override string FirmwareVersionSearchKey => "This is the software version ";
        protected const byte MainModuleIndex = 0;

        /// <summary>
        /// Each access returns a new single-entry list. GetFirmwareVersions iterates this list, so
        /// a tile reports one firmware version.
        /// </summary>
        protected sealed override List<byte> FirmwareModuleIndexes => new List<byte> { MainModuleIndex };

        protected override bool ModuleIndexIsMainModule(byte moduleIndex) => moduleIndex == MainModuleIndex;

        /// <summary>
        /// The file contents are returned unchanged as the image to transmit.
        /// </summary>
        protected override byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData) => firmwareData;

        /// <summary>
        /// Returns false if the checksum command cannot be sent or the send throws, and true
        /// otherwise. The message goes back to its pool in both cases.
        /// </summary>
        protected sealed override bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex)
        {
            PriroraAssert.Assert(IsValidModuleIndex(moduleIndex), "TransmitFirmwareStartToTile was provided an invalid moduleIndex");
            var deviceId = priroraDeviceConnection.DeviceCommunication.Identifier;
            TxMessage msg = null;
            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"Sending firmware checksum for module {moduleIndex}");
                msg = TxMessage.Allocate((byte)TempestRawCommand.TempestCommandFwChecksum);
                msg.End();
                if (!priroraDeviceConnection.Send(msg))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, $"Unable to send save firmware command to tile with device ID {deviceId}.");
                    return false;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"FinaliseFirmwareUpdate threw exception trying to send firmware checksum for {deviceId}. Exception {e}");
                return false;
            }
            finally
            {
                if (msg != null) TxMessage.Return(msg);
                // This sleep runs on every path, so each call blocks for one second, failures
                // included.
                Thread.Sleep(1000);
            }
            return true;
        }

        protected override void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData)
        {
            var timings = new List<float>();
            PriroraAssert.Assert(priroraDeviceConnection != null, "TransmitFirmwareDataToDevice was provided null priroraDeviceConnection");
            PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication != null, "TransmitFirmwareDataToDevice was provided null priroraDeviceConnection.DeviceCommunication");
            PriroraAssert.Assert(priroraDeviceConnection.DeviceCommunication.Identifier != null, "TransmitFirmwareDataToDevice was provided null DeviceCommunication Identifier");
            var deviceId = priroraDeviceConnection.DeviceCommunication.Identifier;
            var offset = 0;

            var remainingDataSize = firmwareData.Length;

            // The tile can only receive up to 128 bytes at a time, so we must chunk up the firmware into 128 byte blocks
            const int transmitChunkSize = 128;
            var blockCounter = 0;
            var errorCount = 0;
            // Ceiling division: a 300 byte image gives (300 + 127) / 128 = 3 blocks, of 128, 128
            // and 44 bytes. numBlocks appears only in trace and error text.
            var numBlocks = (remainingDataSize + (transmitChunkSize - 1)) / transmitChunkSize;
            while (remainingDataSize > 0)
            {
                RxMessage rxMsg;
                // Only the last chunk can be shorter. The size is at most 128, so the byte cast in
                // AddBuffer keeps its value.
                var chunkSize = remainingDataSize < transmitChunkSize ? remainingDataSize : transmitChunkSize;

                var msg = TxMessage.Allocate((byte)TempestRawCommand.TempestCommandFwWriteFlashBlock);
                msg.AddInt(offset);
                msg.AddInt(chunkSize);
                msg.AddBuffer(firmwareData, offset, (byte)chunkSize);
                msg.End();

                // Offset and remaining size advance once, when the message is built, so a resend
                // reuses the same block and offset.
                offset += chunkSize;
                remainingDataSize -= chunkSize;

                // Keep looping until we break (after normal send), or (after failed send) error count exceeds maximum
                var exitLoop = false;

                // When exitLoop is true the loop repeats, and the same block message is sent
                // again.
                do
                {
                    exitLoop = false;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Transmitting block {blockCounter} of {numBlocks} to device {deviceId}");
                    using (new UsingStopwatch("Firmware Block Transfer", null, timings))
                    {
                        // A failed send is not retried. The message is returned to the pool before
                        // the exception is thrown.
                        if (!priroraDeviceConnection.Send(msg))
                        {
                            TxMessage.Return(msg);
                            throw new InvalidOperationException($"Unable to send firmware block {blockCounter} of {numBlocks} to tile with device ID {deviceId}");
                        }
                    }

                    // Any bytes waiting after a send count as an error. One message is read with a
                    // timeout of 1000, traced and returned, and then the block is resent.
                    if (priroraDeviceConnection.DeviceCommunication.NumRxBytes > 0)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Device {deviceId} transmitted unexpected data.");
                        rxMsg = priroraDeviceConnection.Receive(1000);
                        if (rxMsg != null)
                        {
                            s_trace.TraceEvent(TraceEventType.Warning, 0, $"Device {deviceId} unexpected message {rxMsg}");
                        }
                        RxMessage.Return(rxMsg);

                        errorCount++;
                        exitLoop = true;
                        // errorCount is never reset between blocks, so the limit of five applies
                        // to the whole image, not to each block.
                        if (errorCount >= 5)
                        {
                            TxMessage.Return(msg);
                            throw new InvalidOperationException($"Device {deviceId} exceeded maximum number of firmware transmission errors");
                        }
                    }
                    else
                    {
                        // blockCounter only increases after a clean send, so the trace shows the
                        // index of the block being sent.
                        blockCounter++;
                    }
                } while (exitLoop);

                TxMessage.Return(msg);
            }
            // Logs the summary and detailed timings of every send, resends included.
            s_trace.TraceEvent(TraceEventType.Information, 0, $"Firmware block transfer info : {UsingStopwatch.GetAvgMinMaxAndCountString(timings)}{Environment.NewLine}{UsingStopwatch.GetDetailedTimingString(timings)}");
        }

        public TileType TileType => m_tileType;

        public override void Show(string preamble)
        {
            Console.WriteLine(preamble + "Tile info for serial: " + Serial);
            Console.WriteLine($"{preamble}  Tile Type: {TileType}");
            base.Show(preamble);
        }

        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);
            // Adds the tile type after the base has filled its own fields.
            tvea.TileType = TileType;
        }

        public override string ToString()
        {
            // TileId 26 formats as "0x001a" followed by the type description in brackets.
            return string.Format("0x{0:x4} ({1})", TileId, TileType.ToDescription());
        }

        /// <summary>
        /// Reads the required version from each module's firmware file, keyed by module index. With
        /// one module, the result has one entry.
        /// </summary>
        protected override SortedDictionary<byte, uint> GetFirmwareVersions()
        {
            var versions = new SortedDictionary<byte, uint>();
            foreach (var moduleIndex in FirmwareModuleIndexes)
            {
                var filePath = GetTileFirmwareFilename(moduleIndex);
                var version = ReadRequiredVersion(filePath);
                versions[moduleIndex] = version;
            }
            return versions;
        }
    }
}
