/*
 * Builds a one-word bit field in which each index from ParameterIndices gets a
 * TwoBitsDeviceParameter of TEnum with the given default. The parameters are stored before
 * InitialiseMemory writes Value or reads the word from memory.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Parameter;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public sealed class TwoBitsPerParameterWord<TEnum> : BitFieldWord where TEnum : struct
    {
        #region Construction and one time initialisation

        static TwoBitsPerParameterWord()
        {
        }

        public TwoBitsPerParameterWord(IContext context, uint localAddress, string parameterName,
            TEnum defaultParameterValue)
            : base(context, localAddress, 2, parameterName)
        {
            StoreParameters(CreateParameters(defaultParameterValue));

            InitialiseMemory();
        }

        private IEnumerable<TwoBitsDeviceParameter<TEnum>> CreateParameters(TEnum defaultParameterValue) =>
            ParameterIndices.Select(bitIdx =>
                new TwoBitsDeviceParameter<TEnum>(this, (ushort)bitIdx, ParameterName, defaultParameterValue))
                .ToArray();

        #endregion
    }
}
