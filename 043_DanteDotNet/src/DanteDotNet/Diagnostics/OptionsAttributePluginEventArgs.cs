/*
 * Implements SETSAMPLERATE, which finds an existing device and parses a sample rate in hertz as an
 * unsigned 32-bit integer. It then traces the attempt, asks the device's SampleRateHandler to
 * switch to that rate, and prints the returned result as Error or Success with its description.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OptionsAttributePluginEventArgs : Command
    {
        public OptionsAttributePluginEventArgs()
        {
        }

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("SetDeviceSampleRateCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArg
            = new MandatoryArgument(
                "device name",
                "Exact name of the device whose sample rate is to be changed.");

        private static readonly Argument rateArg
            = new MandatoryArgument(
                "rate",
                "Sample rate, in Hz, that the device is to switch to.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SETSAMPLERATE",
                    "Sets the sample rate on a specified device.",
                    Execute,
                    deviceNameArg,
                    rateArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null) return;

            // The rate must parse as a uint, so negative or non-numeric input such as "-48000"
            // stops the command before anything is traced or requested.
            if (!args.GetUInt32ValueForArgument(rateArg.Name, out uint rate)) return;

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the sample rate of {0} to {1} via the command line.",
                device,
                rate);

            // Whether an unsupported rate is refused is decided by the handler; its result, not
            // this method, determines the printed prefix.
            SampleRateChangeRequestResult result = device.SampleRateHandler.RequestSetSampleRate(rate);

            Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
