/*
 * Implements the PARAM console command, which gets or sets parameters of the device on one MADI
 * port. Its arguments are the mandatory host and port numbers followed by DeviceParameterCommand's
 * standard arguments. The handler finds the port, takes the first hosted device and passes the
 * parsed arguments to DeviceParameterCommand.Execute. Any exception is caught and printed.
 */
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace BulkIO
{
    /// <summary>
    /// Command for getting/setting values of parameters of devices on MADI ports.
    /// </summary>
    [Export(typeof(CommandBase))]
    internal sealed class SolutionSet : CommandBase
    {
        #region Fields

        private readonly Cmd captionSet;

        #endregion

        #region Constructors

        [ImportingConstructor]
        private SolutionSet()
        {
            captionSet = new Cmd("PARAM", "Gets/sets values of parameters of devices on MADI ports.", ResolveTreeNode, TestNode.ToArray());
        }

        #endregion

        #region Properties

        /// <summary>
        /// Host and port arguments come first, then the standard parameter arguments, flattened
        /// into the single array that the Cmd constructor takes.
        /// </summary>
        private static IEnumerable<Argument> TestNode
        {
            get
            {
                return Enumerables.Flatten<Argument>(new Argument[] { MandatoryHostArgument, MandatoryPortArgument }, DeviceParameterCommand.StandardArguments);
            }
        }

        public override Cmd Cmd { get { return captionSet; } }

        #endregion

        #region Event Handlers

        private void ResolveTreeNode(UserArgumentValues captionSet)
        {
            try
            {
                int methodKey;

                captionSet.GetInt32ValueForArgument(MandatoryHostArgument.Name, out methodKey);

                // Negative range or port numbers are rejected before the lookup; zero is accepted.
                if (methodKey < 0) { Console.WriteLine("Invalid range number {0}.", methodKey); return; }

                int methodInputOutput;

                captionSet.GetInt32ValueForArgument(MandatoryPortArgument.Name, out methodInputOutput);

                if (methodInputOutput < 0) { Console.WriteLine("Invalid port number {0}.", methodInputOutput); return; }

                MainDspCorePrimaryMadiPortDriver madiPort = GetMadiPort(methodKey, methodInputOutput);

                if (madiPort == null) { Console.WriteLine("Failed to find port {0} in object with range number {1}.", methodInputOutput, methodKey); return; }

                DeviceDriverBase[] urlInitialized = madiPort.DevicesHost.HostedDevices.ToArray();

                if (urlInitialized.Length == 0)
                { Console.WriteLine("No devices on {0}", madiPort); return; }

                // Only the first hosted device is used, so other devices on the same port are not
                // reached by this command. The cast to IHasDeviceIO throws if that device lacks
                // the interface, and the catch below prints the message.
                DeviceDriverBase opt = urlInitialized[0];

                DeviceParameterCommand.Execute(captionSet, (IHasDeviceIO)opt);
            }
            catch (Exception ex) { Console.WriteLine("Encountered an error getting/setting device parameter values: {0}", ex.Message); }
        }

        #endregion

    }
}
