namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Operations;
    using PRIRORA.UtilsLib;

    internal class QueueManagerPluginEventArgs
    {
        #region Private Constants

        private const uint ParamRespHasResultCode = 1;

        #endregion

        #region Declaration Section

        //The parameter ID.
        private readonly ParameterId parameterId;

        //The result code or 0 if none exists.
        private readonly ResultCode resultCode;

        //If the Param Resp has a body, this is its length in bytes.
        private readonly uint size;

        //The checksum of the remaining bytes of the body.
        private readonly uint checksum;

        private readonly bool hasLegacyParameterVersion;


        #endregion

        #region Constructor(s)

        internal QueueManagerPluginEventArgs(ParameterId parameterId, ResultCode resultCode, uint size, uint checksum, bool hasLegacyParameterVersion)
        {
            this.parameterId = parameterId;
            this.resultCode = resultCode;
            this.size = size;
            this.checksum = checksum;
            this.hasLegacyParameterVersion = hasLegacyParameterVersion;
        }

        /// <summary>
        /// Result code 0 means none.
        /// </summary>
        internal QueueManagerPluginEventArgs(ParameterId parameterId, uint size, uint checksum, bool hasLegacyParameterVersion)
            : this(parameterId, 0, size, checksum, hasLegacyParameterVersion)
        {
        }

        internal QueueManagerPluginEventArgs(BinaryReader reader, Version version, Operation operation, bool hasLegacyParameterVersion)
        {
            PriroraAssert.Assert(reader != null);

            this.parameterId = (ParameterId)BinaryReaderHelpers.ReadUInt32BigEndian(reader);

            // A read request for GivenParams is the one parameter response that does not expect
            // the legacy parameter version.
            bool isReadRequest = operation is ParameterOperation activity && activity.DefaultResult == Operation.ResultCode.ReadRequest && this.ParameterId == ParameterId.GivenParams;
            // When true, neither a result code nor a checksum is read, and the checksum is left as
            // 0.
            bool expectLegacyParameterVersion = hasLegacyParameterVersion && !isReadRequest;

            // The skip depends only on the version, not on the caller's flag. Seek needs a
            // seekable stream.
            this.hasLegacyParameterVersion = ProtocolVersioning.VersionHasLegacyParameterVersioning(version);
            if (this.HasLegacyParameterVersion)
            {
                // Ignore the "param version".
                reader.BaseStream.Seek(4, SeekOrigin.Current);
            }

            // There is no result code unless we are dealing with a parameter response
            this.resultCode = 0;
            // The result code comes between the skipped param version and the size, so this read
            // must stay in that place.
            if ((operation as ParameterOperation)?.ContainsResultCode == true && !expectLegacyParameterVersion)
            {
                this.resultCode = (ResultCode)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            }

            this.size = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            this.checksum = expectLegacyParameterVersion ? 0 : BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }

        #endregion

        #region Properties

        internal ParameterId ParameterId
        {
            get { return this.parameterId; }
        }

        internal ResultCode ResultCode
        {
            get { return this.resultCode; }
        }

        internal uint Size
        {
            get { return this.size; }
        }

        internal uint Checksum
        {
            get { return this.checksum; }
        }

        internal bool HasLegacyParameterVersion
        {
            get { return this.hasLegacyParameterVersion; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// For legacy versions a fixed 1 is written in the param version slot, and no result code
        /// is written. That gives 4 words with legacy versioning and 3 without.
        /// </summary>
        internal IEnumerable<uint> DeployAddin
        {
            get
            {
                yield return (uint)this.ParameterId;
                if (this.HasLegacyParameterVersion)
                {
                    yield return ParamRespHasResultCode;
                }

                yield return this.Size;
                yield return this.Checksum;
            }
        }

        #endregion
    }
}
