/*
 * Builds an assigner function name from the prefix the port driver supplies plus a suffix fixed at
 * construction, putting "Secondary" between them for secondary ports. For example, prefix P with
 * suffix "PortSampleRate" gives "PPortSampleRate" on a primary port and "PSecondaryPortSampleRate"
 * on a secondary one.
 */
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl.Functions;
using System;

namespace BulkIO.GenericControl
{
    internal class FunctionNameBuilder
    {
        private readonly string functionNameSuffix;

        public FunctionNameBuilder(string functionNameSuffix)
        {
            this.functionNameSuffix = functionNameSuffix;
        }

        public string BuildFunctionName(MadiPortDriver madiPortDriver)
        {
            string prefix = madiPortDriver.BuildFunctionNamePrefix();

            if (madiPortDriver is PrimaryMadiPortDriver)
            {
                return prefix + functionNameSuffix;
            }

            if (madiPortDriver is SecondaryMadiPortDriver)
            {
                return prefix + "Secondary" + functionNameSuffix;
            }

            // A driver of any other type has no naming rule, so creating its functions fails here.
            throw new NotSupportedException(
                string.Format("Unsupported port type {0}", madiPortDriver.GetType()));
        }
    }
}
