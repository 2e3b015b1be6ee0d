/*
 * Derives from one port driver the three parts that every function ID of that port shares: a name
 * prefix, a one-based regular and a primary or secondary index. They are computed once in the
 * constructor. BuildFunctionId then joins them with a function name under the BlacklightPort
 * regularity.
 */
#region Using

using System;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// Builds the function IDs for the functions of a Blacklight port.
    /// </summary>
    public sealed class BlacklightPortFunctionIdBuilder
    {
        private const int PrimaryIndex = 0;
        private const int SecondaryIndex = 1;

        private readonly string namePrefix;
        private readonly int regular;
        private readonly int index;

        public BlacklightPortFunctionIdBuilder(BlacklightPortDriver blacklightPortDriver)
        {
            PriroraAssert.Assert(blacklightPortDriver != null, "blacklightPortDriver != null");
            namePrefix = RedundantDspCoreComponentExtensions.BuildFunctionNamePrefix(blacklightPortDriver);
            // One-based: a driver with IndexInRange 2 gives regular 3.
            regular = blacklightPortDriver.IndexInRange + 1;
            index = GetIndex(blacklightPortDriver);
        }

        private static int GetIndex(BlacklightPortDriver blacklightPortDriver)
        {
            if (blacklightPortDriver is PrimaryBlacklightPortDriver)
            {
                return PrimaryIndex;
            }
            if (blacklightPortDriver is SecondaryBlacklightPortDriver)
            {
                return SecondaryIndex;
            }
            // Any driver type other than the two checked above makes the constructor throw.
            throw new ArgumentException();
        }

        public string NamePrefix
        {
            get { return namePrefix; }
        }

        public int Regular
        {
            get { return regular; }
        }

        public int Index
        {
            get { return index; }
        }

        public FunctionId BuildFunctionId(string functionName)
        {
            PriroraAssert.Assert(functionName != null, "functionName != null");
            // For example, "PortName" on a secondary driver with IndexInRange 0 gives
            // FunctionId(prefix + "PortName", BlacklightPort, 1, 1).
            return new FunctionId(NamePrefix + functionName, AssignerRegularity.BlacklightPort, Regular, Index);
        }
    }
}
