using System;
using System.Configuration;
using System.ServiceModel.Channels;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.SystemStartSequencerService
{
    /// <summary>
    /// Where the start sequencer serves <see cref="ISystemStartSequencer"/> and its programs call it: the named pipe
    /// net.pipe://localhost/SSS on the machine. The setting "SystemStartSequencer.Address" points the service and its
    /// clients at another base address, e.g. net.tcp://127.0.0.1:port/SSS where named pipes carry no duplex channel
    /// (Mono).
    /// </summary>
    public static class SystemStartSequencerAddress
    {
        public static Uri BaseAddress =>
            new Uri(ConfigurationManager.AppSettings["SystemStartSequencer.Address"] ?? "net.pipe://localhost/SSS");

        /// <summary>The service endpoint, "pipe" under the base address.</summary>
        public static Uri EndpointAddress => new Uri(BaseAddress.ToString().TrimEnd('/') + "/pipe");

        /// <summary>The large-message binding of the base address's scheme.</summary>
        public static Binding MakeBinding()
        {
            return BaseAddress.Scheme == Uri.UriSchemeNetTcp
                ? DefaultBindings.MakeLargeMessageTcpBinding()
                : DefaultBindings.MakeLargeMessageNetPipeBinding();
        }
    }
}
