/*
 * Marked with Type(typeof(Owner)), it lays an owner out as 11 32-bit words: two for the id, eight
 * for the name and one for the level, delegating each part to its codec. Decode checks the word
 * budget first and then reads all three parts in that fixed order before judging the name, so a
 * bad name still consumes all 11 words. An invalid name is logged as a warning and yields null
 * instead of an Owner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(Owner))]
    internal sealed class OwnerTypeCodec : TypeCodec
    {
        private static readonly TraceSource ms_Trace = new SeverityTraceSource("WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");
        /// <summary>
        /// Must equal 2 + 8 + 1, the WordCount values of the id, name and level codecs.
        /// </summary>
        private const ushort WordCount = 11;
        
        public override IEnumerable<uint> Encode(object obj)
        {
            /**
             * ------------------------------------------------------------------------- 
             *  Encode an Owner object using the TypeEncoder framework. 
             * ------------------------------------------------------------------------- 
             */
            var owner = obj as Owner;
            // Any object other than an Owner, including null, throws.
            if (owner == null) throw new InvalidOperationException();
            // ToArray runs the lazy sequences now, so the owner's fields are read at encode time.
            return (OwnerIdCodec.Encode(owner.Id)
                        .Concat(OwnerNameCodec.Encode(owner.Name))
                        .Concat(OwnerLevelCodec.Encode(owner.Level)))
                   .ToArray();
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            /**
             * ------------------------------------------------------------------------- 
             *  Decodes an an Owner object from a 32-bit word [binary reader] using the TypeDecoder framework. 
             *  If insufficient 32-bit words are available (ie maxWords), fails.
             * ------------------------------------------------------------------------- 
             */
            PriroraAssert.Assert(reader!=null);
            // A maxWords of 10 throws before any read; a larger budget still consumes exactly 11
            // words.
            if (maxWords < WordCount) throw new InvalidOperationException("Insufficient words to decode a " + typeof(Owner));
            OwnerId id = OwnerIdCodec.Decode(reader);
            byte[] bytes;
            OwnerName name = OwnerNameCodec.Decode(reader, out bytes);
            // Read even when the name failed, so the reader ends after all 11 words either way.
            uint level = OwnerLevelCodec.Decode(reader);
            if (name==null)
            {
                // Only bytes before the first zero are logged, which drops the name's trailing
                // padding.
                ms_Trace.TraceEvent(TraceEventType.Warning,0,"Failed to decode valid owner name from {0}.",bytes.TakeWhile(b => b!=0).AsString(false));
                return null;
            }
            return new Owner(id,name,level);
        }        
    }
}
