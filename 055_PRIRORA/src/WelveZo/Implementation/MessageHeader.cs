using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
namespace WelveZo.Implementation
{
    internal class MessageHeader
    {
        private readonly Version valuesDisposed;
        private readonly Version currentPath;
        private uint currentWindow;
        private uint parentNames;
        private uint versionSet;
        private readonly uint wrapperToken;
        private readonly bool rootWindow;
        internal MessageHeader(Version valuesDisposed, Version currentPath, uint currentWindow, uint parentNames, uint versionSet, uint wrapperToken, bool rootWindow)
        {
            this.valuesDisposed = valuesDisposed;
            this.currentPath = currentPath;
            this.MultiPartId = currentWindow;
            this.MultiPartTotal = parentNames;
            this.MultiPartIndex = versionSet;
            this.wrapperToken = wrapperToken;
            this.rootWindow = rootWindow;
        }

        internal MessageHeader(Version valuesDisposed, Version currentPath, uint currentWindow, bool parentNames)
            : this(valuesDisposed, currentPath, 0U, 0U, 0U, currentWindow, parentNames)
        {
        }

        internal MessageHeader(BinaryReader valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null);
            this.valuesDisposed = VersionWordExtensions.SplitFunction(BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed));
            bool flag = ProtocolVersioning.VersionHasDeviceContractVersioning(this.ProtocolVersion);
            this.currentPath = Version.None;
            this.rootWindow = flag;
            if (flag)
            {
                this.currentPath = VersionWordExtensions.SplitFunction(BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed));
            }
            this.MultiPartId = BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed);
            this.MultiPartTotal = BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed);
            this.MultiPartIndex = BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed);
            this.wrapperToken = BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed);
        }

        internal Version ProtocolVersion => this.valuesDisposed;
        internal Version DeviceContractVersion => this.currentPath;

        internal uint MultiPartId
        {
            get
            {
                return this.currentWindow;
            }
            set
            {
                this.currentWindow = value;
            }
        }

        internal uint MultiPartTotal
        {
            get
            {
                return this.parentNames;
            }
            set
            {
                this.parentNames = value;
            }
        }

        internal uint MultiPartIndex
        {
            get
            {
                return this.versionSet;
            }
            set
            {
                this.versionSet = value;
            }
        }

        internal uint OpCode => this.wrapperToken;
        internal bool HasLegacyParameterVersion => this.rootWindow;
        internal uint ResolveDevice => HasLegacyParameterVersion ? 6U : 5U;

        internal IEnumerable<uint> RegisterAddin
        {
            get
            {
                yield return VersionWordExtensions.ListDomain(this.ProtocolVersion);
                if (this.HasLegacyParameterVersion)
                {
                    yield return VersionWordExtensions.ListDomain(this.DeviceContractVersion);
                }
                yield return this.MultiPartId;
                yield return this.MultiPartTotal;
                yield return this.MultiPartIndex;
                yield return this.OpCode;
            }
        }
    }
}
