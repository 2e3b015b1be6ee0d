/*
 * Holds the optional channel number and ownership domain that address one instance of a parameter.
 * They come either from in-memory ParameterData or from a big-endian stream, with the parameter id
 * deciding which values the stream holds. ReferenceWords turns them back into 32-bit words with
 * the channel first and the domain after, which is the same order the stream constructor reads
 * them.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    public class ParameterDereferencer
    {
        public ParameterDereferencer(ParameterData parameterData)
        {
            // A ParameterChannelData whose channel is null leaves ChannelNumber null. Any other
            // data type besides the two checked here leaves both properties null.
            if (parameterData is ParameterChannelData parameterChannelData)
            {
                if (parameterChannelData.Channel != null)
                {
                    ChannelNumber = new uint?(parameterChannelData.Channel.Value);
                }
            }
            if (parameterData is OwnershipDomainData ownershipDomainData)
            {
                OwnershipDomain = ownershipDomainData.Domain;
            }
        }

        public ParameterDereferencer(BinaryReader reader, ParameterId parameterId)
        {
            PriroraAssert.Assert(reader != null);
            // The channel word must be read before the domain words, because ReferenceWords writes
            // them in that order. Swapping the reads would misalign the decoding.
            if (ParameterIdHelpers.IsDereferencedByChannel(parameterId))
            {
                ChannelNumber = new uint?(reader.ReadUInt32BigEndian());
            }
            if (ParameterIdHelpers.IsDereferencedByOwnershipDomain(parameterId))
            {
                // The domain is decoded from the stream that follows the optional channel word.
                OwnershipDomain = global::WelveZo.Implementation.BookmarkLayoutPaneEditor.ConnectDevice(reader);
            }
        }

        public uint? ChannelNumber { get; }

        public Domain OwnershipDomain { get; }

        /// <summary>
        /// The words are produced lazily on each enumeration. An instance with neither a channel
        /// nor a domain yields no words.
        /// </summary>
        internal IEnumerable<uint> ReferenceWords
        {
            get
            {
                if (ChannelNumber != null)
                {
                    yield return ChannelNumber.Value;
                }
                if (OwnershipDomain != null)
                {
                    foreach (uint num in global::WelveZo.Implementation.BookmarkLayoutPaneEditor.SplitFunction(OwnershipDomain))
                    {
                        yield return num;
                    }
                }
            }
        }
    }
}
