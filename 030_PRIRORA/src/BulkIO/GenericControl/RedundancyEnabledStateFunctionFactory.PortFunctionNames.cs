/*
 * Creates redundancy-enabled-state functions for port drivers, then links each backup function to
 * its main. Create picks the function kind from the parity of the driver's host index.
 * LinkBackupsToMains expects the controllers in order, with each main placed directly before its
 * backup.
 */
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.NetworkTypes;

namespace BulkIO.GenericControl
{
    internal static class RedundancyEnabledStateFunctionFactory
    {

        private static readonly PortFunctionNameBuilder functionNameBuilder =
            new PortFunctionNameBuilder("PortRedundancyEnabledState");

        public static RedundancyEnabledStateFunction Create(MadiPortDriver portDriver, int index, int window)
        {
            var functionId = new FunctionId(
                functionNameBuilder.BuildName(portDriver),
                portDriver.Regularity,
                index,
                window);

            // Even host indexes give mains and odd ones give backups: indexes 0 and 2 produce main
            // functions, while 1 and 3 produce backup functions.
            if (portDriver.IndexOnHost % 2 == 0)
            {
                return new MainRedundancyEnabledStateFunction(
                    functionId,
                    portDriver);
            }
            else
            {
                return new BackupRedundancyEnabledStateFunction(
                    new FunctionId(
                        functionNameBuilder.BuildName(portDriver),
                        portDriver.Regularity,
                        index,
                        window),
                    portDriver);
            }
        }

        public static void LinkBackupsToMains(MadiPortController[] controllers)
        {
            // The loop steps by two and pairs position 0 with 1 and position 2 with 3. The even
            // position must hold a main and the next one a backup, or the as casts give null.
            for (int i = 0; i < controllers.Length; i += 2)
            {
                var mainFunction = controllers[i].RedundancyEnabledStateFunction as MainRedundancyEnabledStateFunction;
                var backupFunction =
                    controllers[i + 1].RedundancyEnabledStateFunction as BackupRedundancyEnabledStateFunction;

                backupFunction.MainFunction = mainFunction;
            }
        }
    }
}
