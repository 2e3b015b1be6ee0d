namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;

    //Since Functions in code can be sent in multiple "parts", this class keeps track of the
    //unique data for the curret "part".
    internal class ActivatorEventArgsPluginEventArgs
    {
        #region Declaration Section

        private readonly Version protocolVersion; //The Version being used to communicate with the device.
        private readonly Version deviceContractVersion; //Used if we want to communicate in terms of an older Version.
        private uint multiPartId; //ID all the Function's parts will use.
        private uint multiPartTotal; //The total number of parts that exist.
        private uint multiPartIndex; //This message's index. 0<=index<total

        private readonly uint opCode;
        private readonly bool hasLegacyParameterVersion;

        #endregion

        #region Constructor(s)

        internal ActivatorEventArgsPluginEventArgs(Version protocolVersion, Version deviceContractVersion, uint multiPartId, uint multiPartTotal, uint multiPartIndex, uint opCode, bool hasLegacyParameterVersion)
        {
            this.protocolVersion = protocolVersion;
            this.deviceContractVersion = deviceContractVersion;
            this.MultiPartId = multiPartId;
            this.MultiPartTotal = multiPartTotal;
            this.MultiPartIndex = multiPartIndex;
            this.opCode = opCode;
            // The header carries a device contract version word whenever the protocol version
            // calls for one, even if the caller passed false.
            this.hasLegacyParameterVersion = hasLegacyParameterVersion || ProtocolVersioning.VersionHasDeviceContractVersioning(protocolVersion);
        }

        /// <summary>
        /// A single-part Function: multi-part ID, total and index are all 0.
        /// </summary>
        internal ActivatorEventArgsPluginEventArgs(Version protocolVersion, Version deviceContractVersion, uint opCode, bool hasLegacyParameterVersion)
            : this(protocolVersion, deviceContractVersion, 0, 0, 0, opCode, hasLegacyParameterVersion)
        {
        }

        /// <summary>
        /// Reads the header as big-endian 32-bit words in the same order DeployFunction writes
        /// them: protocol version, device contract version (only for versions with device contract
        /// versioning), multi-part ID, total, index, op code.
        /// </summary>
        internal ActivatorEventArgsPluginEventArgs(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            this.protocolVersion = ProjectEditorPluginEventArgs.DeleteImage(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            var legacyDeviceContractVersioning = ProtocolVersioning.VersionHasDeviceContractVersioning(this.ProtocolVersion);
            // Stays None when the header has no device contract version word.
            this.deviceContractVersion = Version.None;
            // Here the flag comes only from the protocol version, unlike the other constructors,
            // which also accept a caller value.
            this.hasLegacyParameterVersion = legacyDeviceContractVersioning;
            if (legacyDeviceContractVersioning)
            {
                this.deviceContractVersion = ProjectEditorPluginEventArgs.DeleteImage(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            }

            this.MultiPartId = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            this.MultiPartTotal = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            this.MultiPartIndex = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            this.opCode = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }

        #endregion

        #region Properties

        internal Version ProtocolVersion
        {
            get { return this.protocolVersion; }
        }

        internal Version DeviceContractVersion
        {
            get { return this.deviceContractVersion; }
        }

        internal uint MultiPartId
        {
            get { return this.multiPartId; }
            set { this.multiPartId = value; }
        }

        internal uint MultiPartTotal
        {
            get { return this.multiPartTotal; }
            set { this.multiPartTotal = value; }
        }

        internal uint MultiPartIndex
        {
            get { return this.multiPartIndex; }
            set { this.multiPartIndex = value; }
        }

        internal uint OpCode
        {
            get { return this.opCode; }
        }

        #endregion

        internal bool HasLegacyParameterVersion
        {
            get { return this.hasLegacyParameterVersion; }
        }

        internal uint SaveConfig
        {
            // The number of words DeployFunction yields: 6 with the device contract version word,
            // 5 without. Keep both in step.
            get { return this.HasLegacyParameterVersion ? (uint)6 : 5; }
        }

        /// <summary>
        /// The order must match the reading constructor, or a header written here will not read
        /// back.
        /// </summary>
        internal IEnumerable<uint> DeployFunction
        {
            get
            {
                yield return ProjectEditorPluginEventArgs.UncheckDockingPane(this.ProtocolVersion);
                if (this.HasLegacyParameterVersion)
                {
                    yield return ProjectEditorPluginEventArgs.UncheckDockingPane(this.DeviceContractVersion);
                }

                yield return this.MultiPartId;
                yield return this.MultiPartTotal;
                yield return this.MultiPartIndex;
                yield return this.OpCode;
            }
        }
    }
}
