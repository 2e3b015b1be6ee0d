/*
 * Serializes an Owner as eleven 32-bit words, in this order both ways: two for the id, eight for
 * the name and one for the level. Decoding checks the word budget first and reads all eleven
 * words. Only then does it reject an invalid name, with a warning trace and a null result.
 */
using System.Diagnostics;
using PRIRORA.WelveZo.Ownership;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    [Type(typeof(Owner))]
    internal sealed class OwnerTypeCodec : TypeCodec
    {
        /// <summary>
        /// 2 + 1 + 8 = 11; Decode refuses any budget below this.
        /// </summary>
        private const ushort NumWords = OwnerIdCodec.NumWords +
                                        OwnerLevelCodec.NumWords +
                                        OwnerNameCodec.NumWords;

        public OwnerTypeCodec()
        {
        }

        private static readonly TraceSource Trace = new SeverityTraceSource(
            "WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");

        public override IEnumerable<uint> Encode(object obj)
        {
            var owner = obj as Owner;
            if (owner == null)
            {
                throw new InvalidOperationException();
            }

            // ToArray runs the lazy splitters now, so their null asserts fire inside Encode rather
            // than when the caller enumerates.
            return OwnerIdCodec.SplitFunction(owner.Id)
                .Concat(OwnerNameCodec.SplitFunction(owner.Name))
                .Concat(OwnerLevelCodec.SplitFunction(owner.Level))
                .ToArray();
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(reader != null);
            if (maxWords < NumWords)
            {
                throw new InvalidOperationException(
                    "Insufficient words to decode a " + typeof(Owner)
                );
            }

            OwnerId ownerId = OwnerIdCodec.DeployDeployment(reader);
            byte[] nameBytes;
            OwnerName ownerName = OwnerNameCodec.ConnectDevice(reader, out nameBytes);
            // The level is read even when the name is bad, which leaves the reader past the whole
            // owner.
            uint ownerLevel = OwnerLevelCodec.ConnectDevice(reader);

            if (ownerName == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, 
                    "Failed to decode valid owner name from {0}.",
                    nameBytes?.TakeWhile(b => b != 0).AsString(false, false)
                );
                return null;
            }

            return new Owner(ownerId, ownerName, ownerLevel);
        }
    }
}
