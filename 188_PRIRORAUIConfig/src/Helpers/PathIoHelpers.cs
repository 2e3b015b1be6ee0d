using PRIRORA.NetworkTypes;

namespace PRIRORA.UIConfig.Helpers
{
    /// <summary>
    /// The inputs, outputs and slave kind of a path kind, as the capability table reads them.
    /// </summary>
    public static class PathIoHelpers
    {
        /// <summary>A path kind has an input when it has a standard, double or routable input.</summary>
        public static bool HasInput(this AssignerRegularity regularity)
        {
            return regularity.HasStandardInput() || regularity.HasDoubleInput()
                || regularity.HasRoutableABInputs() || regularity.HasRoutableDefaultInput();
        }

        /// <summary>A path kind has an output when it carries audio.</summary>
        public static bool HasOutput(this AssignerRegularity regularity)
        {
            return regularity.IsAudioPath();
        }

        /// <summary>The kind's slave kind where it has one, else the kind itself.</summary>
        public static AssignerRegularity ToSlaveRegularityIfAvailable(this AssignerRegularity regularity)
        {
            var slave = regularity.GetSlaveRegularity();
            return slave == AssignerRegularity.NotSet ? regularity : slave;
        }
    }
}
