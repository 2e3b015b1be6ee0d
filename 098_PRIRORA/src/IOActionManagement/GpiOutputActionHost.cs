/*
 * Output host for one GPI line. Its constructor builds a signal source for that line, and routing
 * goes through that source. Matching GPIO settings are handed to the source as a message.
 * Disposing releases the source and clears it, after which applied actions do nothing.
 */
namespace IOActionManagement
{
    sealed class GpiOutputActionHost : PRIRORA.IOActionManagement.OutputActionHost
    {
        public const int previousLog = 12;

        public GpiOutputActionHost(int gpiIndex)
        {
            // The source gets the index plus one, so gpiIndex 0 opens source 1.
            GpiSignalSource = new PRIRORA.GpiIO.GpiSignalSource(gpiIndex + 1, previousLog);
        }

        public override bool IsRoutable => true;

        PRIRORA.GpiIO.GpiSignalSource GpiSignalSource { get; set; }

        internal override PRIRORA.RoutingEngine.IO.ITriggerSignalSource ListDeployment => GpiSignalSource;

        protected override void ApplyActionToOutput(PRIRORA.NetworkTypes.OutputActionLib.OutputActionEventArgs actionSettings)
        {
            var args = actionSettings as PRIRORA.NetworkTypes.OutputActionLib.GpioOutputActionEventArgs;

            // After Dispose the source is null, so this call is skipped.
            GpiSignalSource?.GenerateOutput(args.Message);
        }

        public override bool ProcessesSettings(PRIRORA.NetworkTypes.OutputActionLib.OutputActionEventArgs actionSettings)
        {
            return (actionSettings is PRIRORA.NetworkTypes.OutputActionLib.GpioOutputActionEventArgs);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                    return;

                if (null != GpiSignalSource)
                {
                    GpiSignalSource.Dispose();
                    GpiSignalSource = null;
                }
            }
            finally
            {
                // This runs in finally, so base cleanup still happens if disposing the source
                // throws.
                base.Dispose(disposing);
            }
        }
    }
}
