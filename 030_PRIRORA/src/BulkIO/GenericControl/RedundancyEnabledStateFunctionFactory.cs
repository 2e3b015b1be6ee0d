/*
 * Creates the redundancy-enabled-state function for one MADI port, then pairs main and backup
 * functions across ports. Which kind a port gets depends only on whether its host index is even or
 * odd. After every port's controller has its function, LinkMainAndBackupFunctions gives each
 * backup its neighbouring main so the two stay in step.
 */
using PRIRORA.BulkIO.GenericControl.Functions;
using PRIRORA.NetworkTypes;

namespace BulkIO.GenericControl
{
    using PRIRORA.BulkIO;
    using PRIRORA.BulkIO.GenericControl;

    static class RedundancyEnabledStateFunctionFactory
    {
        private static readonly FunctionNameBuilder FunctionNameBuilder = new FunctionNameBuilder("PortRedundancyEnabledState");

        public static RedundancyEnabledStateFunction Create(MadiPortDriver madiPortDriver, int function, int index)
        {
            var functionId = new FunctionId(FunctionNameBuilder.BuildFunctionName(madiPortDriver),
                madiPortDriver.Regularity, function, index);

            // Even host indices get a main function and odd ones a backup, so indices 0 and 1 form
            // a pair, as do 2 and 3. Both branches build equal FunctionIds.
            return madiPortDriver.IndexOnHost % 2 == 0
                ? (RedundancyEnabledStateFunction)
                    new MainRedundancyEnabledStateFunction(functionId, madiPortDriver)
                : new BackupRedundancyEnabledStateFunction(
                    new FunctionId(FunctionNameBuilder.BuildFunctionName(madiPortDriver),
                        madiPortDriver.Regularity, function, index), madiPortDriver);
        }
        
        public static void LinkMainAndBackupFunctions(MadiPortController[] controllers)
        {
            // Assumes each even slot holds a main port's controller and the next slot holds its
            // backup. An odd array length fails on the last pass. Calling this twice throws,
            // because a backup's MainFunction can be set only once.
            for (int i = 0; i < controllers.Length; i += 2)
            {
                MainRedundancyEnabledStateFunction main =
                    controllers[i].RedundancyEnabledStateFunction as MainRedundancyEnabledStateFunction;

                (controllers[i + 1].RedundancyEnabledStateFunction as BackupRedundancyEnabledStateFunction).MainFunction = main;
            }
        }
    }
}
