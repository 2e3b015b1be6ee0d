using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
namespace WelveZo.Implementation
{
    internal class ParameterHeader
    {
        private const uint valuesDisposed = 1U;
        private readonly ParameterId currentPath;
        private readonly ResultCode currentWindow;
        private readonly uint parentNames;
        private readonly uint versionSet;
        private readonly bool wrapperToken;
        internal ParameterHeader(ParameterId valuesDisposed, ResultCode currentPath, uint currentWindow, uint parentNames, bool versionSet)
        {
            this.currentPath = valuesDisposed;
            this.currentWindow = currentPath;
            this.parentNames = currentWindow;
            this.versionSet = parentNames;
            this.wrapperToken = versionSet;
        }

        internal ParameterHeader(ParameterId valuesDisposed, uint currentPath, uint currentWindow, bool parentNames)
            : this(valuesDisposed, ResultCode.Success, currentPath, currentWindow, parentNames)
        {
        }

        internal ParameterHeader(BinaryReader valuesDisposed, Version currentPath, Operation currentWindow, bool parentNames)
        {
            PriroraAssert.Assert(valuesDisposed != null);
            this.currentPath = ((ParameterId)BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed));
            ParameterOperation parameterOperation = currentWindow as ParameterOperation;
            int num;
            if (!(currentWindow is ParameterOperation))
            {
                num = 0;
            }
            else
            {
                num = (int)parameterOperation.DefaultResult;
            }
            var setParametersResponseIsV012Style = !(num == 3 && this.ParameterId == ParameterId.BulkStatus) && parentNames;
            this.wrapperToken = ProtocolVersioning.VersionHasLegacyParameterVersioning(currentPath);
            
            if (this.HasLegacyParameterVersion)
            {
                valuesDisposed.BaseStream.Seek(4L, SeekOrigin.Current);
            }
            this.currentWindow = ResultCode.Success;
            if (((currentWindow as ParameterOperation)?.ContainsResultCode ?? false) && !setParametersResponseIsV012Style)
            {
                this.currentWindow = ((ResultCode)BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed));
            }
            this.parentNames = BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed);
            this.versionSet = (setParametersResponseIsV012Style ? 0U : BinaryReaderHelpers.ReadUInt32BigEndian(valuesDisposed));
            
        }

        internal ParameterId ParameterId => this.currentPath;
        internal ResultCode ResultCode => this.currentWindow;
        internal uint Size => this.parentNames;
        internal uint Checksum => this.versionSet;
        internal bool HasLegacyParameterVersion => this.wrapperToken;

        internal IEnumerable<uint> ExitOptions
        {
            get
            {
                yield return (uint)this.ParameterId;
                if (this.HasLegacyParameterVersion)
                {
                    yield return ParameterHeader.valuesDisposed;
                }
                yield return this.Size;
                yield return this.Checksum;
            }
        }
    }
}
