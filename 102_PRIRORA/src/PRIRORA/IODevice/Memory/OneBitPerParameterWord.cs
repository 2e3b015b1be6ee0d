/*
 * Builds a one-word bit field with one parameter per index in ParameterIndices. These are either
 * writable OneBitDeviceParameter objects starting at the given default or, when isReadOnly is set,
 * ReadOnlyOneBitDeviceParameter objects. The parameters are stored before InitialiseMemory, which
 * either writes Value to memory or passes the word read from memory to ProcessNewWordFromMemory.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public sealed class OneBitPerParameterWord: BitFieldWord
    {
        #region Construction

        public OneBitPerParameterWord(IContext context, uint localAddress, string parameterName,
            bool defaultParameterValue, bool isReadOnly = false)
            : base(context, localAddress, 1, parameterName)
        {
            var parameters = isReadOnly
                ? CreateReadOnlyParameters()
                : CreateParameters(defaultParameterValue);

            StoreParameters(parameters);
            InitialiseMemory();
        }

        /// <summary>
        /// ToArray creates each parameter object once, instead of once for every enumeration of the
        /// sequence.
        /// </summary>
        private IEnumerable<DeviceParameter> CreateParameters(bool defaultParameterValue) =>
            ParameterIndices.Select(bitIdx => new OneBitDeviceParameter(this, (ushort)bitIdx, ParameterName,
                defaultParameterValue)).ToArray();

        private IEnumerable<DeviceParameter> CreateReadOnlyParameters() =>
            ParameterIndices.Select(CreateReadOnlyParameter).ToArray();

        private ReadOnlyOneBitDeviceParameter CreateReadOnlyParameter(int bitIdx)
            => new ReadOnlyOneBitDeviceParameter(this, (ushort)bitIdx, ParameterName);

        #endregion
    }
}
